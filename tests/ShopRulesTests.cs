/*
 * Checks shop rules that follow from the game data: which medal pack is marked best value, how
 * daily offers stay or reroll by server day, and which rewards each chest rarity generates.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopRulesTests : GameTest
{
    [Fact]
    public void TheMedalPackWithMostMedalsPerGemIsTheBestValue()
    {
        Start();
        Engine.Run(1);
        // The packs come back in grid order, which is the order of the expected flags.
        UIMedalShop[] packs = ShopMenu.Get.MedalsGrid.GetComponentsInChildren<UIMedalShop>();
        // 500 for 50, 1200 for 100, 4000 for 300: the last gives most per gem.
        Assert.Equal(new[] { false, false, true }, packs.Select(p => p.BestValue.activeSelf));
    }

    [Fact]
    public void DailyOffersRerollOnANewServerDayToOtherWeaponsOfEachRarity()
    {
        Start();
        Engine.Run(1);
        PlayerData.UserData data = PlayerData.Get.MyUserData;
        // Cloned, so the later comparisons see today's offers and not an array the refresh may
        // rewrite.
        int[] today = (int[])data.Offers.Clone();
        Assert.All(today, o => Assert.True(o >= 0));
        // There is one offer for each rarity, in common, rare, epic order.
        Assert.Equal(new[] { RewardRarity.Common, RewardRarity.Rare, RewardRarity.Epic },
            today.Select(o => WeaponsManager.Get.Weapons[o].GetComponent<Weapon>().Rarity));

        // On the same day a refresh keeps both the offers and the bought count.
        data.OffersBought[0] = 2;
        ShopMenu.Get.RefreshUserOffers();
        Assert.Equal(today, data.Offers);
        Assert.Equal(2, data.OffersBought[0]);

        // Moving the last update a day back makes the refresh roll new offers and reset the bought
        // counts; the first two slots must change.
        data.LastUpdate = PlayerData.Get.ServerTime.AddDays(-1);
        ShopMenu.Get.RefreshUserOffers();
        Assert.NotEqual(today[0], data.Offers[0]);
        Assert.NotEqual(today[1], data.Offers[1]);
        Assert.Equal(0, data.OffersBought[0]);
        // A short run lets the new offers be saved before the restart reads them back.
        Engine.Run(0.2f);
        Restart();
        Engine.Run(1);
        Assert.Equal(data.Offers, PlayerData.Get.MyUserData.Offers);
    }

    [Fact]
    public void AChestGivesMedalsAndTheWeaponRaritiesOfItsOwn()
    {
        Start();
        Engine.Run(1);
        foreach (var (rarity, weapons) in new[]
        {
            (ChestRarity.Bronze, new[] { RewardRarity.Common, RewardRarity.Common, RewardRarity.Common }),
            (ChestRarity.Silver, new[] { RewardRarity.Common, RewardRarity.Common, RewardRarity.Rare }),
            (ChestRarity.Gold, new[] { RewardRarity.Common, RewardRarity.Rare, RewardRarity.Epic }),
        })
        {
            // Guest rewards are made locally; the first is medals, and the rest are weapons whose
            // rarities depend on the chest.
            var chest = new Chest(rarity.ToString(), rarity, 1, false);
            chest.GenerateGuestRewards();
            Assert.Equal(RewardType.Medals, chest.Rewards[0].Type);
            Assert.True(chest.Rewards[0].Count > 0);
            Assert.Equal(weapons, chest.Rewards.Skip(1).Select(r => r.Rarity));
            Assert.All(chest.Rewards.Skip(1), r => Assert.Equal(RewardType.Weapon, r.Type));
        }
    }
}
