/*
 * Drives the main menu through scripted clicks, key presses and waits, then checks player data,
 * currencies, open screens and the backend's records against what each action should have done.
 * StartLoggedIn starts the game, lets it run a second and signs in through Facebook, so the tests
 * that call it begin from a signed-in account with its starting currencies. Several tests end with
 * Restart and a fresh sign-in, which shows that a change was stored by the backend and not only
 * held in memory. Gems and Medals read the live currency values each time they are used.
 */
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Tests built on this start from 100 gems and 200 medals, the values that the shop and upgrade
    /// assertions count from.
    /// </summary>
    void StartLoggedIn()
    {
        Start();
        Engine.Run(1);
        Play("click Facebook\nwait 1");
    }

    /// <summary>
    /// Read on each access, so an assertion sees the value after the last played step and not one
    /// captured earlier.
    /// </summary>
    static int Gems { get { return PlayerData.Get.Currencies.Gems; } }
    static int Medals { get { return PlayerData.Get.Currencies.Medals; } }

    [Fact]
    public void FacebookAndGoogleSignInsLogThatAccountInAndFailedOnesNobody()
    {
        Start();
        Engine.Run(1);
        // The id the game gives before any sign-in; every failed answer must leave it in place.
        string guest = PlayerData.Get.UserId;

        // Each refusal kind must keep the guest account and hide the waiting overlay, so a failed
        // sign-in never leaves the player stuck behind it.
        foreach (LoginAnswer answer in new[] { LoginAnswer.Error, LoginAnswer.Cancelled, LoginAnswer.Empty })
        {
            // After the loop the click succeeds without this being reset, so the value governs
            // only the next attempt.
            FB.NextLogin = answer;
            Play("click Facebook\nwait 1");
            Assert.Equal(guest, PlayerData.Get.UserId);
            Assert.True(PlayerData.Get.IsGuest);
            Assert.False(MenuManager.Get.WaitingCanvas.activeSelf);
        }

        Play("click Facebook\nwait 1");
        Assert.False(PlayerData.Get.IsGuest);
        Assert.NotEqual(guest, PlayerData.Get.UserId);
        // The display name is the Facebook first name followed by '#' and a suffix, and the
        // Facebook user id is stored as the custom id.
        Assert.StartsWith(FB.FirstName + "#", PlayerData.Get.Name);
        Assert.Equal(FB.UserId, PlayerData.Get.CustomId);
        Assert.False(MenuManager.Get.WaitingCanvas.activeSelf);
        string facebook = PlayerData.Get.UserId;

        // The page's Google sign-in answers an error without a user, the account with one.
        Play("click Google\nwait 1");
        Assert.Equal(facebook, PlayerData.Get.UserId);
        Assert.False(MenuManager.Get.WaitingCanvas.activeSelf);
        // The same click with a user present switches to a separate account named after that user.
        PlayAsGoogleUser("click Google\nwait 1");
        Assert.NotEqual(facebook, PlayerData.Get.UserId);
        Assert.StartsWith("bob#", PlayerData.Get.Name);
        Assert.False(PlayerData.Get.IsGuest);
        Assert.False(MenuManager.Get.WaitingCanvas.activeSelf);

        // Signing in with Facebook again returns the account made earlier, not a new one.
        Play("click Facebook\nwait 1");
        Assert.Equal(facebook, PlayerData.Get.UserId);
    }

    [Fact]
    public void ScreensOpenFromTheBarEscapeGoesBackAndOpensTheQuitPopup()
    {
        Start();
        Engine.Run(1);
        // Each toggle must both set CurrentMenu and enable that menu's canvas; MainToggle comes
        // last, so the loop ends on the main screen.
        foreach (var (toggle, menu) in new[] { ("HeroesToggle", MenuManager.MenuType.Heroes), ("WeaponsToggle", MenuManager.MenuType.Weapons), ("ShopToggle", MenuManager.MenuType.Shop), ("LeaderboardsToggle", MenuManager.MenuType.Leaderboards), ("MainToggle", MenuManager.MenuType.Main) })
        {
            Play("click " + toggle + "\nwait 0.5");
            Assert.Equal(menu, MenuManager.Get.CurrentMenu);
            Assert.True(MenuManager.Get.Menus[(int)menu].GetComponent<Canvas>().enabled);
        }

        // Escape on a sub-screen goes back to Main and disables the canvas of the screen it left.
        Play("click ShopToggle\nwait 0.5\nkey Escape\nwait 0.5");
        Assert.Equal(MenuManager.MenuType.Main, MenuManager.Get.CurrentMenu);
        Assert.False(MenuManager.Get.Menus[(int)MenuManager.MenuType.Shop].GetComponent<Canvas>().enabled);
        // On Main, Escape opens the quit popup and a second Escape closes it; the third reopens it
        // so that Quit can be clicked.
        Play("key Escape");
        Assert.True(MenuManager.Get.QuitPopup.GetComponent<Canvas>().enabled);
        Play("key Escape");
        Assert.False(MenuManager.Get.QuitPopup.GetComponent<Canvas>().enabled);
        Play("key Escape\nclick Quit");
        Assert.True(Application.QuitRequested);
    }

    [Fact]
    public void MedalsAndAChestBoughtWithGemsAndADailyOfferWithMedalsChangeTheCurrencies()
    {
        StartLoggedIn();
        // Worked from 100 gems and 200 medals: the first medal pack costs 50 gems and gives 500
        // medals, which leaves 50 and 700.
        Play("click ShopToggle\nwait 0.5\nclick Buy MedalPack1\nclick Confirm\nwait 0.5");
        Assert.Equal(50, Gems);
        Assert.Equal(700, Medals);

        // The chest pack takes the remaining 50 gems and adds one bronze chest.
        Play("click Buy ChestPack1\nclick Confirm\nwait 0.5");
        Assert.Equal(0, Gems);
        Assert.Equal(1, PlayerData.Get.Inventory.Chests.Single(c => c.Rarity == ChestRarity.Bronze).Count);

        // The first daily offer's weapon and its card count are read before buying; the player may
        // hold no card of it yet, which is why the count falls back to 0.
        string weapon = WeaponsManager.Get.Weapons[PlayerData.Get.MyUserData.Offers[0]].name;
        int cards = PlayerData.Get.GetWeaponInfo(weapon)?.Count ?? 0;
        // The offer is paid in medals, 700 to 680, and adds one card; both counters on screen must
        // show the new amounts.
        Play("click Buy Offer1\nwait 2");
        Assert.Equal(680, Medals);
        Assert.Equal(cards + 1, PlayerData.Get.GetWeaponInfo(weapon).Count);
        Assert.Contains("Amount: 680", Screen());
        Assert.Contains("Amount: 0", Screen());

        // Not enough gems left: nothing is sold.
        Play("click Buy ChestPack1");
        // With 0 gems the confirmation popup must be either absent or inactive.
        Assert.False(Find<UIShopPopup>() != null && Find<UIShopPopup>().gameObject.activeInHierarchy);
        Assert.Equal(0, Gems);
    }

    [Fact]
    public void ACountOvertakenByTheNextGoesOnWithItsSoundAndAHiddenCounterStopsIt()
    {
        Start();
        Engine.Run(1);
        // Only the gems counter gets its sound turned on; loops counts the audio sources that are
        // playing the progress loop clip.
        UICounter counter = Object.FindObjectsOfType<UICounter>().First(c => c.CurrentCurrencyType == UICounter.CurrencyType.Gems);
        counter.PlaySound = true;
        System.Func<int> loops = () => Object.FindObjectsOfType<AudioSource>().Count(a => a.clip != null && a.clip.name == SoundNames.UI_PLAYERLEVELPROGRESSLOOP && a.isPlaying);
        // The two additions are 0.3 seconds apart, so the second count starts while the first is
        // still running.
        PlayFabServer.Get.AddCurrency("HD", 100);
        Play("wait 0.3");
        PlayFabServer.Get.AddCurrency("HD", 100);
        // Past the end of the first count, the second still counts, with its sound.
        Play("wait 0.35");
        // The text still differs from the final total, so the counter is still counting.
        Assert.NotEqual(Gems.ToString(), counter.Currency.text);
        Assert.True(loops() > 0);

        // Deactivating the counter must stop its loop at once, before any further frame runs.
        counter.gameObject.SetActive(false);
        Assert.Equal(0, loops());
    }

    [Fact]
    public void TheBigBundleIsRefusedWithoutItsGemsAndWithThemGivesWhatItShows()
    {
        StartLoggedIn();
        Play("click ShopToggle\nwait 0.5");
        // The price is read from the player's bundle, so the checks follow whatever bundle the
        // data defines.
        ShopBundle bundle = PlayerData.Get.MyUserData.ShopBundle;
        Assert.Contains("Price: " + bundle.Price, Screen());
        Play("click Buy BigBundle\nwait 0.2");
        // Without enough gems the purchase popup must not open.
        Assert.False(Find<UIShopPopup>() != null && Find<UIShopPopup>().gameObject.activeInHierarchy);

        // Credits the bundle's price directly on the backend, then reloads the inventory so the
        // client sees the credit before it buys.
        TitleServer.AddCurrency(PlayFabServer.Get.PlayFabId, "HD", bundle.Price);
        PlayFabServer.Get.GetInventory();
        Play("wait 0.5\nclick Buy BigBundle\nclick Confirm\nwait 1");
        // The bundle costs exactly what was credited, so the gems return to 100.
        Assert.Equal(100, Gems);
        // After a restart and a new sign-in each content item must come back from storage: the
        // skin, the weapon cards, the soft currency on top of the 200 starting medals, and at
        // least one chest.
        Restart();
        Engine.Run(1);
        Play("click Facebook\nwait 1");
        Assert.True(PlayerData.Get.MyUserData.BundleBought);
        Assert.Equal(100, Gems);
        BundleItem skin = bundle.Content.Single(i => i.Type == BundleItemType.Skin);
        Assert.True(PlayerData.Get.HasSkin(SkinsManager.Get.Skins[skin.Index].Name));
        BundleItem cards = bundle.Content.Single(i => i.Type == BundleItemType.Weapon);
        Assert.Equal(cards.Quantity, PlayerData.Get.GetWeaponInfo(WeaponsManager.Get.Weapons[cards.Index].name).Count);
        Assert.Equal(200 + bundle.Content.Single(i => i.Type == BundleItemType.SoftCurrency).Quantity, Medals);
        Assert.NotEmpty(PlayerData.Get.Inventory.Chests);
    }

    [Fact]
    public void AWeaponWithItsCardsAndMedalsIsUpgradedAndOneWithoutIsRefused()
    {
        StartLoggedIn();
        // The first common upgrade holds the cards and medals needed to go from level 1 to level
        // 2.
        WeaponUpgrade upgrade = WeaponsManager.Get.CommonUpgrades[0];
        // This first attempt has too few cards, so the level stays 1 and the medals stay at 200.
        Play("click WeaponsToggle\nwait 0.5\nclick Upgrade Pistol\nwait 0.5");
        Assert.Equal(1, WeaponsManager.Get.GetWeaponLevel(0));
        Assert.Equal(200, Medals);

        string pistol = PlayerData.Get.GetWeaponInfo("Pistol").Id;
        // Adds exactly the cards the upgrade needs through the cloud script, then reloads the
        // inventory so that the notification badge can count the weapon.
        PlayFab.CloudScript.Run(PlayFabServer.Get.PlayFabId, "AddFragments", new Dictionary<string, object> { { "ItemInstanceId", pistol }, { "Count", upgrade.CardsRequired } });
        PlayFabServer.Get.GetInventory();
        TopBar bar = Find<TopBar>();
        Play("wait 0.5");
        // The badge shows one weapon ready to upgrade and drops to 0 once the upgrade is done.
        Assert.Equal("1", bar.WeaponsUpgradeNotificationsText.text);
        Play("click Upgrade Pistol\nwait 0.5");
        Assert.Equal(2, WeaponsManager.Get.GetWeaponLevel(0));
        Assert.Equal(200 - upgrade.MedalsRequired, Medals);
        Assert.Equal("0", bar.WeaponsUpgradeNotificationsText.text);
        // One card is left after the upgrade, and the next requirement shown comes from the second
        // common upgrade.
        Assert.Contains("Cards Pistol: 1 / " + WeaponsManager.Get.CommonUpgrades[1].CardsRequired, Screen());

        // The level, the card count and the medals must all survive a restart.
        Restart();
        Engine.Run(1);
        Play("click Facebook\nwait 1");
        Assert.Equal(2, WeaponsManager.Get.GetWeaponLevel(0));
        Assert.Equal(1, PlayerData.Get.GetWeaponInfo("Pistol").Count);
        Assert.Equal(200 - upgrade.MedalsRequired, Medals);
    }

    [Fact]
    public void AGemPackIsNotSoldUnpaidAndAPaidOneIsRefusedByTheReceiptCheck()
    {
        StartLoggedIn();
        var log = new List<string>();
        // Collects every log message so that each purchase outcome can be checked by its text.
        Application.logMessageReceived += (text, stack, type) => log.Add(text);
        // An unpaid store purchase fails, and the gems stay at 100.
        Play("click ShopToggle\nwait 0.5\nclick Buy ShopGemsBundle2\nwait 0.2");
        Assert.Contains(log, l => l.StartsWith("OnPurchaseFailed: FAIL"));
        Assert.Equal(100, Gems);

        // Marks purchases paid for this one click; the finally block clears the flag even if Play
        // throws, so it does not outlast this step.
        UnityPurchasing.Paid = true;
        try
        {
            Play("click Buy ShopGemsBundle2\nwait 0.5");
        }
        finally
        {
            UnityPurchasing.Paid = false;
        }
        // A paid purchase still needs a receipt that the check accepts; this one is refused, and
        // no gems are added.
        Assert.Contains("Invalid receipt, not unlocking content", log);
        Assert.Equal(100, Gems);
    }

    [Fact]
    public void OpeningTheDailyChestPutsItsRewardsInTheInventory()
    {
        StartLoggedIn();
        // Medals and total weapon cards are taken before opening, so the rewards can be checked as
        // increases.
        int medals = Medals;
        int cards = PlayerData.Get.Inventory.Weapons.Sum(w => w.Count);
        Play("click Open DailyChest\nwait 2");
        Assert.Equal(MenuManager.MenuType.Chest, MenuManager.Get.CurrentMenu);
        // Each reward shows with its kind's effect.
        RewardChestFX fx = Find<RewardChestFX>();
        // The slot index of the medals reward picks the child of the effect object at the same
        // position; that child's particle system must be the medals effect and must be playing.
        int slot = fx.RewardManager.UIRewards.FindIndex(r => r.RewardType == RewardType.Medals);
        ParticleSystem effect = fx.transform.GetChild(slot).GetComponentInChildren<ParticleSystem>();
        Assert.Equal("MedalsFx", effect.name);
        Assert.True(effect.isPlaying);
        // The daily chest leaves the inventory as soon as it opens, before the chest screen
        // closes.
        Assert.Empty(PlayerData.Get.Inventory.DailyChests);
        Assert.Contains("Name: Medals", Screen());
        Play("click CloseChest\nwait 1");

        // Only after closing do the rewards show as more medals and cards, and the daily chest is
        // no longer available.
        Assert.True(Medals > medals);
        Assert.True(PlayerData.Get.Inventory.Weapons.Sum(w => w.Count) > cards);
        Assert.False(PlayerData.Get.DailyChestAvailable);
        Assert.Equal(MenuManager.MenuType.Main, MenuManager.Get.CurrentMenu);
    }

    [Fact]
    public void APlayerPicksOnlyTheSkinsAndWeaponsTheyHold()
    {
        Start();
        Engine.Run(1);
        // Clicking a skin the player does not own leaves the chosen skin at index 0.
        Play("click HeroesToggle\nwait 0.5\nclick Skin Cowboy");
        Assert.Equal(0, PlayerData.Get.MyUserData.Skin);
        // Once the skin is owned, the same click picks it, which sets Skin to 1.
        PlayerData.Get.AddSkin("Cowboy", true);
        Play("click Skin Cowboy\nwait 0.2");
        Assert.Equal(1, PlayerData.Get.MyUserData.Skin);
        Assert.Contains("SkinName: Cowboy", Screen());

        Play("click WeaponsToggle\nwait 0.5\nclick Weapon Sniper");
        Assert.Equal(0, PlayerData.Get.MyUserData.PrimaryWeapon);
        // The sniper becomes owned with one card, and the same click then picks it as primary
        // weapon 4.
        PlayerData.Get.AddWeapons("Sniper", 1);
        Play("click Weapon Sniper\nwait 0.2");
        Assert.Equal(4, PlayerData.Get.MyUserData.PrimaryWeapon);

        // Both picks must be stored and read back after the restart.
        Restart();
        Engine.Run(1);
        Assert.Equal(1, PlayerData.Get.MyUserData.Skin);
        Assert.Equal(4, PlayerData.Get.MyUserData.PrimaryWeapon);
    }

    [Fact]
    public void AGamesKillsMoveTheDailiesOnceAndTheAchievementsAndClaimsPay()
    {
        // Marks the tutorial as done, so Play starts a match and not the tutorial.
        TutorialDone();
        Start();
        Engine.Run(1);
        Play("click Play\nwait 3");
        // Twelve kills are recorded directly; the first daily must be a kill quest for the checks
        // below to hold.
        for (int i = 0; i < 12; i++) GameData.Get.AddValueSpecificEnemy("Kamikaze");
        DailyObjective daily = GameData.Get.GetDaily(0);
        Assert.Equal(DailyObjective.ObjectiveType.KillEnemies, daily.Type);
        int gems = PlayerData.Get.Currencies.Gems;

        // The dailies open with the results and count the game once, up to the quest's goal.
        Play("click Pause\nclick Quit\nwait 4");
        // CurrentValue equals Value: progress reaches the quest's goal and goes no further.
        Assert.Equal(daily.Value, daily.CurrentValue);
        Assert.Contains("DailyTitle: " + daily.GetCaption(false), Screen());
        Play("click Next\nwait 3\nclick CloseDailies\nwait 3");
        // Closing the dailies pays the quest's reward in gems and puts a different quest object in
        // the first slot.
        Assert.Equal(gems + daily.Reward, PlayerData.Get.Currencies.Gems);
        Assert.NotSame(daily, GameData.Get.GetDaily(0));

        // The kill achievement counts all twelve kills and can be claimed, while the one match
        // played counts once.
        AchievementManager.AchievementData kills = AchievementManager.Get.AcvDatas.Single(a => a.Type == AchievementManager.AcvType.ACV_KILL_ENEMY);
        Assert.Equal(12, kills.Count);
        Assert.True(kills.CanClaim());
        Assert.Equal(1, AchievementManager.Get.AcvDatas.Single(a => a.Type == AchievementManager.AcvType.ACV_PLAY_GAME).Count);

        // Goes back to the menu and into the achievements list; XP is read just before claiming so
        // the reward can be checked as a difference.
        Play("click Menu\nwait 3\nclick Menu\nwait 1\nclick LeaderboardsToggle\nwait 0.5\nclick Achievements\nwait 0.2");
        int xp = PlayerData.Get.StatsData.XP;
        Play("click Claim\nwait 0.2");
        Assert.Equal(1, kills.Claimed);
        // Claiming sets Claimed to 1 and adds the XP of the first reward.
        Assert.Equal(xp + kills.Rewards[0].Xp, PlayerData.Get.StatsData.XP);
    }

    [Fact]
    public void TheGlobalLeaderboardListsThePlayersBestKillsAndTheNewsAreRead()
    {
        // A second account with 3 kills and a '#0001' name suffix is made before start, so the
        // board has a second row.
        TitleServer.Account other = TitleServer.Find(TitleServer.Login("custom:other", true).PlayFabId);
        other.DisplayName = "Zed#0001";
        TitleServer.UpdateStatistics(other.PlayFabId, new List<PlayFab.ClientModels.StatisticUpdate> { new PlayFab.ClientModels.StatisticUpdate { StatisticName = "Kills", Value = 3 } });
        Start();
        Engine.Run(1);
        // The news text is shown on start.
        Assert.Contains("Welcome to the arena", Screen());

        // The player's 5 kills rank above the other account's 3, so the player is first at rank
        // #1; names are shown without their '#' suffix.
        PlayFabServer.Get.UpdateStatistics(new Dictionary<string, int> { { "Kills", 5 } });
        Play("click LeaderboardsToggle\nwait 0.5");
        UILeaderboardSlot[] rows = Find<UILeaderboardGrid>().Grid.GetComponentsInChildren<UILeaderboardSlot>();
        Assert.Equal(new[] { PlayerData.Get.Name.Split('#')[0], "Zed" }, rows.Select(r => r.PlayerName.text));
        Assert.Equal(new[] { "5", "3" }, rows.Select(r => r.PlayerStatValue.text));
        Assert.Equal("#1", Find<LeaderboardManager>().Rank.text);

        // Friends only, then the world again before the first answer: the world's rows show.
        LeaderboardManager boards = Find<LeaderboardManager>();
        // Both toggles flip within one frame, and after the wait the rows must still hold the
        // world values 5 and 3.
        boards.Friend.isOn = true;
        boards.World.isOn = true;
        Play("wait 0.5");
        rows = Find<UILeaderboardGrid>().Grid.GetComponentsInChildren<UILeaderboardSlot>();
        Assert.Equal(new[] { "5", "3" }, rows.Select(r => r.PlayerStatValue.text));
    }

    [Fact]
    public void PlayersBefriendEachOtherOnTheSameBackendAndInviteToAParty()
    {
        // Bob is another player of the same backend, online in chat.
        string bob = TitleServer.Login("custom:bob", true).PlayFabId;
        // The display name uses the name#digits form that is typed into the add-friend box.
        TitleServer.SetDisplayName(bob, "Bob#1111");
        var inbox = new Inbox();
        // The Inbox records every private message this chat client gets, so the test can read what
        // the game sent to that account.
        var chat = new ChatClient(inbox);
        chat.Connect("chat", "1.0", new AuthenticationValues(bob));

        StartLoggedIn();
        string me = PlayerData.Get.UserId;
        // Adding by display name sends an invitation over chat and puts the account in the
        // sent-requests list; Service must be called on the outside client before its inbox holds
        // the message.
        Play("type NewFriendName Bob#1111\nclick AddFriend\nwait 0.5");
        chat.Service();
        Assert.Contains(PlayerData.Get.AlreadyRequestFriends, f => f.UserId == bob);
        Assert.StartsWith("FriendInvitation|" + me, inbox.Messages.Last());

        // Bob accepts: he asks back and tells it.
        TitleServer.AddFriend(bob, me, null);
        // The acceptance is a pipe-separated message beginning with the sender's id; receiving it
        // moves the account from sent requests to friends.
        chat.SendPrivateMessage(me, "AcceptFriend|" + bob + "|0|http://pic|Bob#1111|3");
        Play("wait 0.5");
        Assert.Contains(PlayerData.Get.Friends, f => f.UserId == bob);
        Assert.DoesNotContain(PlayerData.Get.AlreadyRequestFriends, f => f.UserId == bob);

        // Carol asks to be a friend: the notice's Accept makes it so on both sides.
        string carol = TitleServer.Login("custom:carol", true).PlayFabId;
        TitleServer.SetDisplayName(carol, "Carol#2222");
        // The backend link is added from the carol side first, and the chat invitation then lands
        // in the received-requests list.
        TitleServer.AddFriend(carol, me, null);
        var carolChat = new ChatClient(new Inbox());
        carolChat.Connect("chat", "1.0", new AuthenticationValues(carol));
        carolChat.SendPrivateMessage(me, "FriendInvitation|" + carol + "|0|http://pic|Carol#2222|4");
        Play("wait 0.5");
        Assert.Contains(PlayerData.Get.RequestFriends, f => f.UserId == carol);
        // Her notice comes once the one of the request sent has closed.
        Play("wait 4\nclick Accept\nwait 0.5");
        Assert.Contains(PlayerData.Get.Friends, f => f.UserId == carol);
        // Accepting tags carol's backend link to the player as confirmed.
        Assert.Contains(TitleServer.Friends(carol), f => f.FriendPlayFabId == me && f.Tags.Contains("confirmed"));

        // Inviting sends a party invitation over chat and makes the player the leader, with the
        // invited friend listed after the player.
        Play("click Invite Bob\nwait 0.2");
        chat.Service();
        Assert.StartsWith("PartyInvitation|", inbox.Messages.Last());
        Assert.Equal(new[] { me, bob }, SocialManager.Get.Party.Select(f => f.UserId));
        Assert.True(SocialManager.Get.Leader);

        // Carol is no party member: her word that she joins changes nothing and is not answered.
        var carolInbox = new Inbox();
        // A new client with its own inbox, so any reply sent to carol would show up as a message
        // there.
        carolChat = new ChatClient(carolInbox);
        carolChat.Connect("chat", "1.0", new AuthenticationValues(carol));
        carolChat.SendPrivateMessage(me, "AcceptParty|0|http://pic|Carol#2222");
        Play("wait 0.5");
        carolChat.Service();
        Assert.Equal(new[] { me, bob }, SocialManager.Get.Party.Select(f => f.UserId));
        Assert.Empty(carolInbox.Messages);
    }

    /// <summary>
    /// Keeps the text of every private message in the order it arrives and ignores the other
    /// callbacks.
    /// </summary>
    class Inbox : IChatClientListener
    {
        public List<string> Messages = new List<string>();
        public void OnConnected() { }
        public void OnDisconnected() { }
        /// <summary>
        /// Stores message.ToString(), so tests compare plain text.
        /// </summary>
        public void OnPrivateMessage(string sender, object message, string channelName) { Messages.Add(message.ToString()); }
        public void OnStatusUpdate(string user, int status, bool gotMessage, object message) { }
    }
}
