/*
 * Builds the list of rewards a chest yields when it is opened. Guest players get rewards rolled
 * locally by GenerateGuestRewards: it sorts unlocked primary weapons into rarity pools, always
 * adds a medal reward first, then draws weapons according to the chest rarity and grants each one
 * to PlayerData as it goes. Signed-in players get GenerateRewards, which turns server item
 * instances into Reward entries. Both paths reset NewWeapons, so an unowned weapon first comes out
 * as a single copy. Both also share count helpers that scale base amounts from
 * TitleData.Get.ChestConfigs by player level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Chest
{
    public string Id;
    public ChestRarity Rarity;
    public int Count;
    /// <summary>
    /// Stored from the constructor's isNew argument; nothing in this class reads it.
    /// </summary>
    public bool New = false;
    public List<Reward> Rewards;
    /// <summary>
    /// Rarity pools filled only by GenerateGuestRewards; the Add*Reward helpers draw from them.
    /// </summary>
    public List<Weapon> CommonWeapons;
    public List<Weapon> RareWeapons;
    public List<Weapon> EpicWeapons;
    /// <summary>
    /// Names of weapons that came out as a single first copy during the current generation call;
    /// later draws of the same name in that call get a full stack.
    /// </summary>
    public List<string> NewWeapons;

    public Chest(string id, ChestRarity rarity, int count, bool isNew)
    {
        this.Id = id;
        this.Rarity = rarity;
        this.Count = count;
        this.New = isNew;

        this.Rewards = new List<Reward>();
    }

    public void GenerateGuestRewards()
    {
        this.NewWeapons = new List<string>();

        //Get Basic Weapons
        CommonWeapons = new List<Weapon>();
        RareWeapons = new List<Weapon>();
        EpicWeapons = new List<Weapon>();

        foreach (var item in WeaponsManager.Get.WeaponsDict)
        {
            Weapon w = item.Value.GetComponent<Weapon>();

            // Locked weapons and secondary weapons are left out of every pool. Rarities other than
            // the three cases below hit the default branch and land in no pool.
            if (w.Config.Locked || w.Type == Weapon.WeaponType.Secondary)
                continue;

            switch (w.Rarity)
            {
                case RewardRarity.Common:
                    CommonWeapons.Add(w);
                    break;
                case RewardRarity.Rare:
                    RareWeapons.Add(w);
                    break;
                case RewardRarity.Epic:
                    EpicWeapons.Add(w);
                    break;
                default:
                    break;
            }
        }

        Rewards = new List<Reward>();
        // Medals are always the first reward, so GiveChestRewards shows them in slot 0.
        Rewards.Add(GetMedalsReward());

        // Bronze gives three common weapons, Silver two common and one rare, and Gold one of each.
        // Any other chest rarity yields only the medal reward.
        switch (Rarity)
        {
            case ChestRarity.Bronze:
                Rewards.Add(AddCommonReward());
                Rewards.Add(AddCommonReward());
                Rewards.Add(AddCommonReward());
                break;
            case ChestRarity.Silver:
                Rewards.Add(AddCommonReward());
                Rewards.Add(AddCommonReward());
                Rewards.Add(AddRareReward());
                break;
            case ChestRarity.Gold:
                Rewards.Add(AddCommonReward());
                Rewards.Add(AddRareReward());
                Rewards.Add(AddEpicReward());
                break;
            default:
                break;
        }
    }

    public void GenerateRewards(List<RewardsManager.ItemInstance> items, Dictionary<string, uint> currencies)
    {
        this.Rewards = new List<Reward>();
        this.NewWeapons = new List<string>();

        if (items != null)
        {
            for (int i = 0; i < items.Count; i++)
            {
                RewardsManager.ItemInstance item = items[i];
                // A missing or zero UsesIncrementedBy still counts as one reward; a value of 3
                // produces three separate rewards for this item.
                int qty = Mathf.Max(1, item.UsesIncrementedBy ?? 0);

                switch (item.ItemClass)
                {
                    case "WeaponInfo":
                        for (int j = 0; j < qty; j++)
                        {
                            Reward weaponReward = new Reward();
                            weaponReward.Id = item.ItemInstanceId;
                            weaponReward.Name = item.DisplayName;
                            weaponReward.Type = RewardType.Weapon;
                            // DisplayName must be a key in WeaponsDict, because the weapon's
                            // rarity is read from its prefab.
                            weaponReward.Rarity = WeaponsManager.Get.WeaponsDict[item.DisplayName].GetComponent<Weapon>().Rarity;

                            //Don't give duplicates on rare and epic chest, unless you have the weapon
                            if (Rarity > ChestRarity.Silver || NewWeapons.Contains(weaponReward.Name) || PlayerData.Get.HasWeapon(weaponReward.Name))
                            {
                                // This branch runs when the chest rarity comes after Silver in
                                // ChestRarity's declared order, when this name already came out
                                // new earlier in this call, or when the player owns the weapon.
                                // The stack size then comes from GetItemCount.
                                weaponReward.Count = GetItemCount(weaponReward);
                            }
                            else
                            {
                                // The first copy of an unowned weapon is a single card, recorded
                                // so that later draws of this name take the other branch.
                                NewWeapons.Add(weaponReward.Name);
                                weaponReward.Count = 1;
                                if (item.RemainingUses.HasValue)
                                {
                                    // This lengthens the loop it is inside. With qty 1 and
                                    // RemainingUses 3, two more iterations run, and both use
                                    // GetItemCount because the name is now in NewWeapons.
                                    qty += item.RemainingUses.Value - 1;
                                }
                            }

                            Rewards.Add(weaponReward);

                            if (weaponReward.Count > 1)
                            {
                                // One card counts as the item instance itself, so only the extra
                                // Count - 1 is sent to the server as fragments.
                                PlayFabServer.Get.AddFragments(item.ItemInstanceId, weaponReward.Count - 1);
                            }
                        }
                        break;
                    case "SkinInfo":
                        for (int j = 0; j < qty; j++)
                        {
                            Reward skinReward = new Reward();
                            skinReward.Id = item.ItemInstanceId;
                            skinReward.Name = item.DisplayName;
                            skinReward.Type = RewardType.Skin;
                            skinReward.Rarity = SkinsManager.Get.SkinsDict[item.DisplayName].Rarity;
                            skinReward.Count = 1;

                            Rewards.Add(skinReward);
                        }
                        break;
                    case "MedalsBundle":
                        Reward medalsReward = new Reward();
                        medalsReward.Id = item.ItemInstanceId;
                        medalsReward.Name = item.DisplayName;
                        medalsReward.Type = RewardType.Medals;
                        // The medal amount uses this chest's rarity config. Rarity is not set, so
                        // it keeps the enum's default value.
                        medalsReward.Count = GetMedalCount(medalsReward);

                        Rewards.Add(medalsReward);
                        break;
                    case "GemsBundle":
                        Reward gemsReward = new Reward();
                        gemsReward.Id = item.ItemInstanceId;
                        gemsReward.Name = item.DisplayName;
                        gemsReward.Type = RewardType.Gems;
                        gemsReward.Rarity = RewardRarity.Epic;
                        // Gem amounts ignore chest rarity; see GetGemCount.
                        gemsReward.Count = GetGemCount();

                        Rewards.Add(gemsReward);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Applies the same first-copy rule as the server path, but takes both Id and Name from the
    /// weapon object's name and grants the cards to PlayerData right away.
    /// </summary>
    Reward AddWeaponReward(Weapon weapon)
    {
        Reward weaponReward = new Reward();
        weaponReward.Id = weapon.name;
        weaponReward.Name = weapon.name;
        weaponReward.Type = RewardType.Weapon;
        weaponReward.Rarity = weapon.Rarity;

        //Don't give duplicates on rare and epic chest, unless you have the weapon
        if (Rarity > ChestRarity.Silver || NewWeapons.Contains(weaponReward.Name) || PlayerData.Get.HasWeapon(weaponReward.Name))
        {
            weaponReward.Count = GetItemCount(weaponReward);
        }
        else
        {
            NewWeapons.Add(weaponReward.Name);
            weaponReward.Count = 1;
        }

        PlayerData.Get.AddWeapons(weaponReward.Name, weaponReward.Count);
        return weaponReward;
    }

    Reward AddCommonReward()
    {
        // The int overload of Range excludes its upper bound, so the index runs from 0 to Count -
        // 1. The pool must not be empty.
        Weapon weapon = CommonWeapons[UnityEngine.Random.Range(0, CommonWeapons.Count)];
        return AddWeaponReward(weapon);
    }

    Reward AddRareReward()
    {
        Weapon weapon = RareWeapons[UnityEngine.Random.Range(0, RareWeapons.Count)];
        return AddWeaponReward(weapon);
    }

    Reward AddEpicReward()
    {
        Weapon weapon = EpicWeapons[UnityEngine.Random.Range(0, EpicWeapons.Count)];
        return AddWeaponReward(weapon);
    }

    Reward GetMedalsReward()
    {
        Reward medalsReward = new Reward();
        medalsReward.Id = "MedalsBundle";
        medalsReward.Name = "MedalsBundle";
        medalsReward.Type = RewardType.Medals;
        medalsReward.Count = GetMedalCount(medalsReward);

        // The medals are added locally as soon as they are rolled.
        PlayerData.Get.AddMedals(medalsReward.Count);

        return medalsReward;
    }

    int GetMedalCount(Reward reward)
    {
        // ChestConfigs is indexed by the integer value of ChestRarity, so its order must match the
        // enum's order.
        ChestConfig chestConfig = TitleData.Get.ChestConfigs[(int)this.Rarity];
        float baseMedals = chestConfig.BaseMedalCount;

        // Owning the achievement named "FBLike" multiplies the base by the promo's medal
        // multiplier.
        if (PlayerData.Get.HasAchievement("FBLike"))
        {
            baseMedals = baseMedals * TitleData.Get.Promo.ChestMedalsMultiplier;
        }

        // Level 1 gives 0 level steps. The step count is capped at the number of entries in
        // XpNeeded.
        int clampedLevel = Mathf.Min((int)PlayerData.Get.StatsData.Level - 1, PlayerSlot.Get.XpNeeded.Count);

        // Medals grow linearly with level. For example, base 100, GoldAdd 10 and level 5 give 100
        // + 10 * 4 = 140, and a MedalsVariation of 20 then picks a value between 112 and 168
        // before rounding.
        float finalMedals = baseMedals + chestConfig.GoldAdd * clampedLevel;
        float variation = (TitleData.Get.Economy.MedalsVariation / 100f);
        float value = UnityEngine.Random.Range(finalMedals * (1 - variation), finalMedals * (1 + variation));

        return Mathf.RoundToInt(value);
    }

    int GetGemCount()
    {
        // Always uses the first chest config, whatever this chest's rarity is.
        ChestConfig chestConfig = TitleData.Get.ChestConfigs[0];
        float baseGems = chestConfig.BaseGemCount;

        int clampedLevel = Mathf.Min((int)PlayerData.Get.StatsData.Level - 1, PlayerSlot.Get.XpNeeded.Count);

        // Gems grow geometrically with level. For example, base 5 with ChestItemEvolution 10 and 2
        // level steps gives 5 * 1.1^2 = 6.05, so the roll falls between 6.05 and 12.1 and is never
        // below 1.
        float finalGems = baseGems * Mathf.Pow(1 + TitleData.Get.Economy.ChestItemEvolution / 100f, clampedLevel);
        float maxGems = 2 * finalGems;
        float value = UnityEngine.Random.Range(finalGems, maxGems);
        value = Mathf.Max(1, value);

        return Mathf.RoundToInt(value);
    }

    int GetItemCount(Reward reward)
    {
        // Scales the base amount by the promo multiplier and by player level, then rolls between
        // that result and double it, with a minimum of 1.
        float baseItemCount = GetBaseItemCount(reward);

        if (PlayerData.Get.HasAchievement("FBLike"))
        {
            baseItemCount = baseItemCount * TitleData.Get.Promo.ChestItemsMultiplier;
        }

        int clampedLevel = Mathf.Min((int)PlayerData.Get.StatsData.Level - 1, PlayerSlot.Get.XpNeeded.Count);

        // For example, base 4 with ChestItemEvolution 10 and 2 level steps gives 4.84, so the roll
        // falls between 4.84 and 9.68 and rounds to 5 to 10.
        float finalItemCount = baseItemCount * Mathf.Pow(1 + TitleData.Get.Economy.ChestItemEvolution / 100f, clampedLevel);

        float maxItemCount = 2 * finalItemCount;
        // A base of zero or less skips the roll, and the Max below turns the result into 1. So
        // Legendary and unexpected rarities always give a single card.
        float value = (baseItemCount <= 0) ? finalItemCount : UnityEngine.Random.Range(finalItemCount, maxItemCount);
        value = Mathf.Max(1, value);
        return Mathf.RoundToInt(value);
    }

    float GetBaseItemCount(Reward reward)
    {
        ChestConfig chestConfig = TitleData.Get.ChestConfigs[(int)this.Rarity];

        // The base count comes from this chest's config and depends on the reward's rarity.
        // Legendary has no configured base and returns 0.
        switch (reward.Rarity)
        {
            case RewardRarity.Common:
                return chestConfig.BaseCommonCount;
            case RewardRarity.Rare:
                return chestConfig.BaseRareCount;
            case RewardRarity.Epic:
                return chestConfig.BaseEpicCount;
            case RewardRarity.Legendary:
                return 0;
            default:
                Debug.LogWarning("Unexpected item rarity!");
                return 0;
        }
    }
}
