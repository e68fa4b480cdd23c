/*
 * Tests of the backend data as a player sees it: a guest login whose starting data and account
 * come back after a restart, and currency and chest changes reported through PlayerData's events.
 * Both tests start the game and run one second, so the login and data loads are complete before
 * anything is read.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BackendTests : GameTest
{
    [Fact]
    public void StartLogsInAsGuestLoadsTheDataAndASecondStartFindsTheSameAccount()
    {
        Start();
        Engine.Run(1);

        PlayerData data = PlayerData.Get;
        Assert.True(data.DataLoaded);
        Assert.True(data.IsGuest);
        Assert.True(data.NewUser);
        Assert.Equal(100, data.Currencies.Gems);
        Assert.Equal(200, data.Currencies.Medals);
        Assert.True(data.HasWeapon("Pistol"));
        Assert.True(data.HasSkin("Brambo"));
        Assert.True(data.DailyChestAvailable);
        Assert.True(TitleData.Get.TitleDataLoaded);
        Assert.Equal(8, TitleData.Get.MaxRoomPlayers);
        Assert.Contains(PlayFabServer.Get.StoreItems, item => item.Id == "BronzeChest" && item.GemPrice == 50);
        Assert.Equal(3, GameData.Get.Dailies.Count);
        string userId = data.UserId;
        string name = data.Name;

        // Medals go from 200 to 250 across the restart, so here "MD" is the code the backend uses
        // for medals.
        PlayFabServer.Get.AddCurrency("MD", 50);
        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string> { { "Skin", "1" } });
        GameData.Get.GetDaily(0).CurrentValue = 4;
        PlayerData.Get.SaveDailyData();
        // The half-second run lets these writes finish before Restart resets the client.
        Engine.Run(0.5f);
        Restart();
        Engine.Run(1);

        // Restart forgets the client's credentials but keeps the data folder, so getting the same
        // UserId back shows the login is found again from what that folder holds.
        Assert.Equal(userId, PlayerData.Get.UserId);
        Assert.Equal(name, PlayerData.Get.Name);
        Assert.False(PlayerData.Get.NewUser);
        Assert.Equal(250, PlayerData.Get.Currencies.Medals);
        Assert.Equal(1, PlayerData.Get.MyUserData.Skin);
        Assert.Equal(4, GameData.Get.GetDaily(0).CurrentValue);
    }

    [Fact]
    public void CurrencyEventsTellTheChangeAndOpenedChestsLeaveTheInventory()
    {
        Start();
        Engine.Run(1);
        PlayerData data = PlayerData.Get;
        var gems = new List<(int amount, bool directSet)>();
        var medals = new List<(int amount, bool directSet)>();
        data.GemsUpdated += (a, d) => gems.Add((a, d));
        data.MedalsUpdated += (a, d) => medals.Add((a, d));

        data.AddGems(-30);
        data.SubtractMedals(20);
        Assert.Equal((-30, false), gems.Last());
        // Subtracting 20 medals is reported as -20 with directSet true, unlike AddGems.
        Assert.Equal((-20, true), medals.Last());
        Assert.Equal(70, data.Currencies.Gems);

        // The backend's balance is told as the change from what the menus showed.
        PlayFabServer.Get.AddCurrency("HD", 10, true);
        Engine.Run(0.2f);
        // The backend balance is 110, that is 100 plus 10, while the menus showed 70, so the event
        // carries 110 - 70 = 40.
        Assert.Equal((40, true), gems.Last());
        Assert.Equal(110, data.Currencies.Gems);

        var stack = new Chest("x", ChestRarity.Bronze, 2, false);
        data.Inventory.Chests.Add(stack);
        int updates = 0;
        data.ChestsUpdated += () => updates++;
        data.RemoveChest(stack);
        // A stack of 2 loses one per removal and leaves the inventory only when its last chest is
        // gone.
        Assert.Equal(1, stack.Count);
        Assert.Contains(stack, data.Inventory.Chests);
        data.RemoveChest(stack);
        Assert.DoesNotContain(stack, data.Inventory.Chests);

        Chest daily = data.Inventory.DailyChests[0];
        data.RemoveChest(daily);
        Assert.Empty(data.Inventory.DailyChests);
        Assert.False(data.DailyChestAvailable);
        // There is one update for each of the three RemoveChest calls.
        Assert.Equal(3, updates);
    }
}
