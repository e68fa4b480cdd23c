// The scene Main, as the editor would hold it: the services, the menu with its screens, popups and
// the debug console. Buttons and toggles are named for the host's click command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

/// <summary>
/// Builds the menu scene in one call. The order of the steps in Build matters, because later steps
/// look up objects earlier ones made.
/// </summary>
public static class MainScene
{
    public static void Build()
    {
        // Services must run first. Regions finds Matchmaking with FindObjectOfType, and the
        // returned SocialManager receives the friends panel at the end.
        SocialManager social = Services();
        Cameras(out Animator ui3DCamera, out Camera chestCamera);

        // MenuCanvas is the root canvas for all menu screens, popups and the bar, and it carries
        // the MenuManager.
        Transform menu = Go("MenuCanvas", null, typeof(Canvas)).transform;
        MenuManager manager = menu.gameObject.AddComponent<MenuManager>();
        manager.UI3DCamera = ui3DCamera;
        manager.ChestBackgroundCamera = chestCamera;
        manager.Menus = new List<GameObject>();
        // One screen a MenuType value below MENU_COUNT, named by the enum's ToString, so Menus[i]
        // is the screen of MenuType i. Every screen is built shown, with its Canvas enabled.
        for (int i = 0; i < (int)MenuManager.MenuType.MENU_COUNT; i++)
        {
            manager.Menus.Add(Screen(((MenuManager.MenuType)i).ToString(), menu));
        }
        // screens keeps the Menus order, so the screen calls below can index it with a MenuType
        // cast to int.
        Transform[] screens = manager.Menus.Select(m => m.transform).ToArray();

        MenuBar(manager, menu);
        // WaitingCanvas has no Canvas component despite its name, so only deactivating the object
        // hides its "Please wait..." text.
        manager.WaitingCanvas = Go("WaitingCanvas", menu);
        Tmp("Waiting", manager.WaitingCanvas.transform, "Please wait...");
        // QuitPopup and OptionsMenu are built with their Canvas disabled. Commands.OnScreen treats
        // that as off screen, so the Quit button inside cannot be clicked until the popup's canvas
        // is enabled.
        manager.QuitPopup = Screen("QuitPopup", menu, false);
        // The lambda calls manager.Quit before Application.Quit.
        Button("Quit", manager.QuitPopup.transform, () => { manager.Quit(); Application.Quit(); });
        manager.OptionsMenu = Screen("OptionsMenu", menu, false);
        Regions(menu);
        // Option indices: MapDropdown 0 = Arena 1, 1 = Arena 2; ModeDropdown 0 = Solo, 1 = Buddy,
        // 2 = Team. So "pick MapDropdown 1" selects Arena 2.
        manager.MapDropdown = Dropdown("MapDropdown", menu, new List<string> { "Arena 1", "Arena 2" }, manager.OnClickChangeMap);
        manager.ModeDropdown = Dropdown("ModeDropdown", menu, new List<string> { "Solo", "Buddy", "Team" }, manager.OnClickChangeMode);

        MainScreen(manager, screens[(int)MenuManager.MenuType.Main]);
        HeroesScreen(manager, screens[(int)MenuManager.MenuType.Heroes]);
        WeaponsScreen(manager, screens[(int)MenuManager.MenuType.Weapons]);
        ShopScreen(manager, screens[(int)MenuManager.MenuType.Shop]);
        LeaderboardsScreen(screens[(int)MenuManager.MenuType.Leaderboards]);
        ResultsScreen(manager, screens[(int)MenuManager.MenuType.Results]);
        ChestScreen(screens[(int)MenuManager.MenuType.Chest]);
        // The friends panel is built under MenuCanvas by Notifications and handed to the
        // SocialManager that Services returned.
        social.FriendsPanel = Notifications(menu);

        // The debug console has its own root canvas, outside the menu. Its two Text children are
        // its cleared and permanent outputs.
        Canvas debug = Go("DebugCanvas").AddComponent<Canvas>();
        UIConsole console = Add<UIConsole>("Console", debug.transform);
        console.ClearedConsole = Text("ClearedConsole", console.transform);
        console.PermanentConsole = Text("PermanentConsole", console.transform);
        console.LogLevel = LogType.Log;
    }

    /// <summary>
    /// Creates the scene's service objects at the root. Most are made by type alone and never
    /// referenced here; the rest get their lists and numbers filled in.
    /// </summary>
    static SocialManager Services()
    {
        new GameObject("EventSystem", typeof(EventSystem));
        new GameObject("PlayerData", typeof(PlayerData));
        new GameObject("PlayFabServer", typeof(PlayFabServer));
        new GameObject("PhotonChat", typeof(PhotonChat));
        Sound sound = new GameObject("Sound").AddComponent<Sound>();
        // Music is an AudioSource on a child of the Sound object.
        sound.Music = Add<AudioSource>("Music", sound.transform);
        new GameObject("PadInput", typeof(PadInputUnity));
        new GameObject("PoolManager", typeof(PoolManager));

        WeaponsManager weapons = new GameObject("WeaponsManager").AddComponent<WeaponsManager>();
        weapons.Weapons = Prefabs.Weapons;
        // Each rarity gets a table one longer than its arguments. Common has five priced steps
        // plus a top entry, so six; Legendary has two plus the top, so three.
        weapons.CommonUpgrades = Upgrades(5, 10, 20, 50, 100);
        weapons.RareUpgrades = Upgrades(3, 6, 12, 25);
        weapons.EpicUpgrades = Upgrades(2, 4, 8);
        weapons.LegendaryUpgrades = Upgrades(1, 2);

        SkinsManager skins = new GameObject("SkinsManager").AddComponent<SkinsManager>();
        skins.Skins = Prefabs.Skins;
        skins.PassiveAbilities = new List<Sprite>();

        BuddyXp buddy = new GameObject("BuddyXp").AddComponent<BuddyXp>();
        buddy.XpByMedal = 10;
        // The buddy XP values are 10 a medal, 20 a power-up and 50 a kill.
        buddy.XpByPowerUp = 20;
        buddy.XpByKill = 50;

        new GameObject("AchievementManager", typeof(AchievementManager));
        SocialManager social = new GameObject("SocialManager").AddComponent<SocialManager>();
        new GameObject("AnalyticsEvents").AddComponent<AnalyticsEvents>().ServerUrl = UnityEngine.Analytics.AnalyticsServer.Url;
        new GameObject("Matchmaking", typeof(Matchmaking));
        new GameObject("Login", typeof(Login));

        DorvovioSceneManager scenes = new GameObject("SceneManager").AddComponent<DorvovioSceneManager>();
        // The arena names match the MapDropdown options "Arena 1" and "Arena 2"; their scenes are
        // Arena01 and Arena02.
        scenes.Arenas = new List<Arena>
        {
            new Arena { Name = "Arena 1", Scene = "Arena01", CameraVignetteColor = Color.black, Companions = new List<GameObject>(), EnemyCompanions = new List<GameObject>() },
            new Arena { Name = "Arena 2", Scene = "Arena02", CameraVignetteColor = Color.blue, Companions = new List<GameObject>(), EnemyCompanions = new List<GameObject>() },
        };
        return social;
    }

    /// <summary>Level L asks for the cards and medals of step L - 1; the last step is the top.</summary>
    static List<WeaponUpgrade> Upgrades(params int[] cards)
    {
        // Each card count c asks 10·c medals. For example, Upgrades(2, 4, 8) gives (2, 20), (4,
        // 40), (8, 80).
        List<WeaponUpgrade> upgrades = cards.Select(c => new WeaponUpgrade { CardsRequired = c, MedalsRequired = c * 10 }).ToList();
        // The last entry is a WeaponUpgrade with every field left at its default.
        upgrades.Add(new WeaponUpgrade());
        return upgrades;
    }

    static void Cameras(out Animator ui3DCamera, out Camera chestCamera)
    {
        // UI3DCamera carries the camera, the audio listener and the Animator that MenuManager is
        // given.
        GameObject camera = Go("UI3DCamera", null, typeof(Camera), typeof(AudioListener), typeof(Animator));
        ui3DCamera = camera.GetComponent<Animator>();
        chestCamera = Go("ChestBackgroundCamera", null, typeof(Camera)).GetComponent<Camera>();
    }

    /// <summary>The region popup, shown at start: choosing one before the tutorial plays it offline.</summary>
    static void Regions(Transform menu)
    {
        GameObject popup = Go("RegionsPopup", menu);
        // The buttons are named by the enum: "Region eu", "Region us" and "Region asia". Each
        // lambda gets its own region, because a foreach variable is fresh on every pass in C#.
        foreach (CloudRegionCode region in new[] { CloudRegionCode.eu, CloudRegionCode.us, CloudRegionCode.asia })
        {
            Button("Region " + region, popup.transform, () => Matchmaking.Get.ChooseRegion((int)region));
        }
        // FindObjectOfType finds the Matchmaking that Services made; if Services had not run, it
        // would find none and this line would throw.
        UnityEngine.Object.FindObjectOfType<Matchmaking>().RegionsPopup = popup;
    }

    static Dropdown Dropdown(string name, Transform parent, List<string> options, Action<Dropdown> onChange)
    {
        Dropdown d = Add<Dropdown>(name, parent);
        // Options are added in list order, so each option's index is its position in the list.
        d.AddOptions(options);
        // The caption Text is named after the dropdown minus "Dropdown", so "MapDropdown" gives
        // "Map", and it starts with the first option. An empty option list throws here.
        d.captionText = Text(name.Replace("Dropdown", ""), d.transform, options[0]);
        // The listener ignores the new index and passes the dropdown itself, so the handler reads
        // d.value.
        d.onValueChanged.AddListener(v => onChange(d));
        return d;
    }

    static void MenuBar(MenuManager manager, Transform menu)
    {
        // MenuBars is a Canvas of its own under MenuCanvas.
        manager.MenuBars = Add<Canvas>("MenuBars", menu);
        Transform bar = manager.MenuBars.transform;
        // All five page toggles share one ToggleGroup. Commands.Click sets a grouped toggle on
        // rather than flipping it.
        ToggleGroup group = Add<ToggleGroup>("MenuToggles", bar);
        // The lambda reads manager.MainMenu when it runs, not when it is made; by then the
        // assignment at the end of this statement has stored the toggle. It is built on, which
        // raises no call because the listener is added after isOn.
        manager.MainMenu = Toggle("MainToggle", bar, group, on => manager.GoToMain(manager.MainMenu.GetComponent<Toggle>()), true).gameObject;
        // The variables are declared null first so each lambda captures a variable that is already
        // assigned by the time the toggle changes.
        Toggle heroes = null, weapons = null, shop = null, leaderboards = null;
        heroes = Toggle("HeroesToggle", bar, group, on => manager.GoToHeroes(heroes));
        weapons = Toggle("WeaponsToggle", bar, group, on => manager.GoToWeapons(weapons));
        shop = Toggle("ShopToggle", bar, group, on => manager.GoToShop(shop));
        leaderboards = Toggle("LeaderboardsToggle", bar, group, on => manager.GoToLeaderboards(leaderboards));
        // Each toggle's label is bold while it is on.
        foreach (Toggle toggle in new[] { manager.MainMenu.GetComponent<Toggle>(), heroes, weapons, shop, leaderboards })
        {
            // Each label is a UIFontSwitcher child named Label, with its Text on the same object.
            UIFontSwitcher font = Add<UIFontSwitcher>("Label", toggle.transform);
            font.Label = font.gameObject.AddComponent<Text>();
            // The label text is the toggle's name minus "Toggle", so "HeroesToggle" shows
            // "Heroes".
            font.Label.text = toggle.name.Replace("Toggle", "");
            toggle.onValueChanged.AddListener(on => { if (on) font.SwitchToBold(); else font.SwitchToNormal(); });
            // MainToggle was switched on before this listener existed, so its bold face is applied
            // here by hand.
            if (toggle.isOn) font.SwitchToBold();
        }
        // The Gems and Medals counters each get an Amount text.
        Counter("Gems", bar, UICounter.CurrencyType.Gems);
        Counter("Medals", bar, UICounter.CurrencyType.Medals);
    }

    static void MainScreen(MenuManager manager, Transform screen)
    {
        Button("Play", screen, manager.GoToMatchmaking);
        Button("Facebook", screen, () => Login.Get.FacebookConnect());
        Button("Google", screen, () => Login.Get.GoogleConnect());
        manager.Version = Tmp("Version", screen);
        SocialLinks(screen);
        // PlayBox is the only screen object kept on MenuManager besides Version.
        manager.PlayBox = Add<UIPlayBox>("PlayBox", screen);

        PlayerSlot slot = Add<PlayerSlot>("PlayerSlot", screen);
        slot.Level = Text("Level", slot.transform);
        // Fourteen XP steps, from 100 up to 5500.
        slot.XpNeeded = new List<int> { 100, 200, 350, 500, 700, 900, 1200, 1500, 1900, 2400, 3000, 3700, 4500, 5500 };

        TopBar top = Add<TopBar>("TopBar", screen);
        MainMenu main = Add<MainMenu>("ChestButton", screen);
        // The chest count text sits under a ChestBadge child of the MainMenu component, which is
        // named ChestButton.
        main.ChestCount = Text("Count", Go("ChestBadge", main.transform).transform);

        UIChestsBox box = Add<UIChestsBox>("ChestsBox", screen);
        string[] chests = { "DailyChest", "BronzeChest", "SilverChest", "GoldChest" };
        // ToArray runs the Select now, so all four chests exist before Chests is set. Each gets a
        // Count text and a button such as "Open DailyChest" wired to its OnClick.
        box.Chests = chests.Select(name =>
        {
            ChestOnClick chest = Add<ChestOnClick>(name, box.transform);
            chest.CountText = Text("Count", chest.transform);
            chest.OpenButton = Button("Open " + name, chest.transform, chest.OnClick);
            return chest;
        }).ToArray();

        News news = Add<News>("News", screen);
        news.NewsText = Text("NewsText", news.transform);

        Tutorial tutorial = Add<Tutorial>("Tutorial", screen);
        // The Tutorial object gets an Image, so it can be drawn.
        tutorial.gameObject.AddComponent<Image>();
    }

    /// <summary>The links to the game's pages, the full screen switch, the build and the page's like.</summary>
    static void SocialLinks(Transform screen)
    {
        SocialMediaLinks links = Add<SocialMediaLinks>("SocialLinks", screen);
        Button("Feedback", links.transform, links.OnClickFeedback);
        Button("GamesPortal", links.transform, links.OnClickMiniclip);
        Button("Twitter", links.transform, links.OnClickTwitter);
        Button("FacebookPage", links.transform, links.OnClickFacebook);
        Button("YouTube", links.transform, links.OnClickYoutube);
        Button("Forum", links.transform, links.OnClickForumSquaddio);
        Button("Wiki", links.transform, links.OnClickWikiSquaddio);
        Button("FullScreen", links.transform, links.OnClickFullscreen);
        // BuildVersion is a button whose Text sits on the button object itself and is stored as
        // links.Version.
        Button version = Button("BuildVersion", links.transform, links.OnClickVersion);
        links.Version = version.gameObject.AddComponent<Text>();
        links.Version.text = "1.0 © Dorvovio";
        // Like and Unlike pass one comma-separated string to the same handler.
        Button("Like", links.transform, () => links.OnClickSocialMediaLinks("facebook,like"));
        Button("Unlike", links.transform, () => links.OnClickSocialMediaLinks("facebook,unlike"));
    }

    static void Counter(string name, Transform parent, UICounter.CurrencyType type)
    {
        UICounter counter = Add<UICounter>(name, parent);
        counter.CurrentCurrencyType = type;
        // Each counter shows its amount through a TMP child named Amount.
        counter.Currency = Tmp("Amount", counter.transform);
    }

    static void HeroesScreen(MenuManager manager, Transform screen)
    {
        manager.SkinBox = Add<UISkinBox>("SkinBox", screen);
        for (int i = 0; i < Prefabs.Skins.Count; i++)
        {
            // The loop counter is copied because every lambda would otherwise share the same i and
            // read its final value, Prefabs.Skins.Count.
            int index = i;
            Button("Skin " + Prefabs.Skins[i].Name, screen, () => manager.SkinBox.SelectSkin(index));
        }
    }

    static void WeaponsScreen(MenuManager manager, Transform screen)
    {
        manager.WeaponBox = Add<UIWeaponBox>("WeaponBox", screen);
        manager.WeaponBox.ProgressBars = new List<UIProgressBar>();
        // Each weapon gets three controls named after its prefab: "Weapon X", "Upgrade X" and a
        // progress bar "Progress X" whose text is "Cards X". The bars go into ProgressBars in
        // weapon order.
        for (int i = 0; i < Prefabs.Weapons.Count; i++)
        {
            int index = i;
            string name = Prefabs.Weapons[i].name;
            Button("Weapon " + name, screen, () => manager.WeaponBox.SelectWeapon(index));
            Button("Upgrade " + name, screen, () => manager.WeaponBox.UpgradeWeapon(index));
            UIProgressBar bar = Add<UIProgressBar>("Progress " + name, screen);
            bar.Text = Text("Cards " + name, bar.transform);
            manager.WeaponBox.ProgressBars.Add(bar);
        }
    }

    static void ShopScreen(MenuManager manager, Transform screen)
    {
        // ShopMenu sits on the Shop screen itself, and its deactivation lists are empty arrays,
        // not null.
        ShopMenu shop = screen.gameObject.AddComponent<ShopMenu>();
        shop.ObjectsToDeactivate = new GameObject[0];
        shop.ScrollRectsToDeactivate = new ScrollRect[0];
        manager.Shop = shop;
        manager.ShopNotification = Go("ShopNotification", screen);
        manager.ShopScrollRect = Add<ScrollRect>("ShopScroll", screen);
        manager.ShopScrollRect.viewport = Add<RectTransform>("Viewport", manager.ShopScrollRect.transform);
        manager.ShopContentPanel = Add<RectTransform>("Content", screen);
        // The content panel is 800 × 3000.
        manager.ShopContentPanel.sizeDelta = new Vector2(800, 3000);

        Purchaser purchaser = Go("Purchaser", screen).AddComponent<Purchaser>();
        manager.IAP = purchaser;

        shop.GemsGrid = Add<RectTransform>("GemsGrid", screen);
        // Three gem bundles, each a UIGemShop under GemsGrid whose Bundle holds its own name.
        string[] gems = { "ShopGemsBundle2", "ShopGemsBundle3", "ShopGemsBundle4" };
        foreach (string bundle in gems)
        {
            UIGemShop gem = Add<UIGemShop>(bundle, shop.GemsGrid);
            gem.Bundle = bundle;
            // A click runs the item's PurchaseItem first, then looks up the store id at that
            // moment and buys it as a consumable.
            Button("Buy " + bundle, gem.transform, () => { gem.PurchaseItem(); purchaser.BuyConsumable(ProductId(purchaser, bundle)); });
        }

        shop.MedalsGrid = Add<RectTransform>("MedalsGrid", screen);
        // The medal, chest and fragment grids each hold three items numbered 1 to 3. Their buy
        // buttons are named "Buy MedalPack1", "Buy ChestPack1", "Buy Offer1" and so on, so click
        // can tell them apart.
        for (int i = 1; i <= 3; i++)
        {
            UIMedalShop medal = Add<UIMedalShop>("MedalPack" + i, shop.MedalsGrid);
            medal.Name = Tmp("Name", medal.transform);
            medal.BestValue = Go("BestValue", medal.transform);
            Button("Buy MedalPack" + i, medal.transform, medal.PurchaseItem);
        }

        shop.ChestsGrid = Add<RectTransform>("ChestsGrid", screen);
        for (int i = 1; i <= 3; i++)
        {
            UIChestShop chest = Add<UIChestShop>("ChestPack" + i, shop.ChestsGrid);
            chest.Name = Tmp("Name", chest.transform);
            Button("Buy ChestPack" + i, chest.transform, chest.PurchaseItem);
        }

        shop.FragmentsGrid = Add<RectTransform>("FragmentsGrid", screen);
        for (int i = 1; i <= 3; i++)
        {
            UIFragmentShop offer = Add<UIFragmentShop>("Offer" + i, shop.FragmentsGrid);
            offer.Name = Tmp("Name", offer.transform);
            offer.Price = Tmp("Price", offer.transform);
            offer.Fragments = Tmp("Cards", offer.transform);
            offer.BuyButton = Button("Buy Offer" + i, offer.transform, offer.BuyItem);
        }

        shop.DailyOffer = Tmp("DailyOffer", screen);
        shop.LittleBundleShop = Add<UILittleBundleShop>("LittleBundle", screen);
        shop.LittleBundleShop.Text = Tmp("Title", shop.LittleBundleShop.transform);
        Button("Buy LittleBundle", shop.LittleBundleShop.transform, shop.LittleBundleShop.PurchaseItem);
        // The shop's big bundle is built with popup false; the results screen builds a second one
        // with popup true.
        shop.BigBundleShop = BigBundle("BigBundle", screen, false);
        shop.VideoGem = Add<UIGemShop>("VideoGem", screen);
        shop.VideoGem.IsVideo = true;
        // The video item is a UIGemShop flagged as video, worth 5 gems.
        shop.VideoGem.Gems = 5;
        Button("Watch VideoGem", shop.VideoGem.transform, shop.VideoGem.PurchaseItem);
    }

    /// <summary>The store's product id of a gem bundle, as the store button of the editor holds it.</summary>
    static string ProductId(Purchaser purchaser, string bundle)
    {
        // Reads Purchaser's private instance field BundleNamesbyId by reflection. If the field is
        // missing, GetField returns null and the call throws.
        var ids = (Dictionary<string, string>)typeof(Purchaser).GetField("BundleNamesbyId", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(purchaser);
        // A reverse lookup returns the first key whose value is the bundle name. First throws when
        // no entry matches.
        return ids.First(p => p.Value == bundle).Key;
    }

    static UIBigBundleShop BigBundle(string name, Transform parent, bool popup)
    {
        UIBigBundleShop bundle = Add<UIBigBundleShop>(name, parent);
        bundle.IsPopup = popup;
        // Four slots, Item0 to Item3, each with a matching Quantity text.
        bundle.Images = Enumerable.Range(0, 4).Select(i => Add<Image>("Item" + i, bundle.transform)).ToArray();
        bundle.Quantities = Enumerable.Range(0, 4).Select(i => Tmp("Quantity" + i, bundle.transform)).ToArray();
        // The button is named "Buy " plus the bundle's name, so the shop's "Buy BigBundle" and the
        // results' "Buy ResultBigBundle" stay distinct for click.
        bundle.Button = Button("Buy " + name, bundle.transform, bundle.PurchaseItem);
        return bundle;
    }

    static void LeaderboardsScreen(Transform screen)
    {
        LeaderboardManager leaderboard = screen.gameObject.AddComponent<LeaderboardManager>();
        leaderboard.ObjectsToDeactivate = new GameObject[0];
        leaderboard.ScrollRectsToDeactivate = new ScrollRect[0];
        ToggleGroup view = Add<ToggleGroup>("View", screen);
        // World starts on and Friends off, both in the View group.
        leaderboard.World = Toggle("World", screen, view, on => leaderboard.SetLeaderboardView(leaderboard.World), true);
        leaderboard.Friend = Toggle("Friends", screen, view, on => leaderboard.SetLeaderboardView(leaderboard.Friend));
        leaderboard.PlayerName = Tmp("PlayerName", screen);
        leaderboard.Rank = Tmp("Rank", screen);
        leaderboard.OwnStatValue = Tmp("OwnStat", screen);
        leaderboard.Panel = Go("Stats", screen);
        ToggleGroup stats = Add<ToggleGroup>("StatToggles", leaderboard.Panel.transform);
        // Three stat toggles: Kills starts on. TextId becomes STAT_KILLS, STAT_SCORE or
        // STAT_TIMEWITHCROWN. As in Build.Toggle, isOn and group are set before the listener is
        // added.
        foreach (string stat in new[] { "Kills", "Score", "TimeWithCrown" })
        {
            UIToggleArena arena = Add<UIToggleArena>(stat, leaderboard.Panel.transform);
            arena.StatName = stat;
            arena.TextId = "STAT_" + stat.ToUpperInvariant();
            Toggle t = arena.gameObject.AddComponent<Toggle>();
            t.isOn = stat == "Kills";
            t.group = stats;
            t.onValueChanged.AddListener(on => leaderboard.SetArena(arena));
        }
        leaderboard.GridStatValue = Tmp("GridStat", screen);
        leaderboard.Grid = Add<UILeaderboardGrid>("Grid", screen);
        // Rows gets a vertical layout and a size fitter so the grid's slots stack in order.
        leaderboard.Grid.Grid = Go("Rows", leaderboard.Grid.transform, typeof(VerticalLayoutGroup), typeof(ContentSizeFitter)).transform;
        leaderboard.Grid.PrefabSlotPVP = Prefabs.LeaderboardSlot;

        Leaderboards panels = Add<Leaderboards>("Panels", screen);
        panels.LeaderboardsPanel = leaderboard.Grid.gameObject;
        panels.AchievementsPanel = Go("Achievements", screen);
        UIAchievementGrid grid = Add<UIAchievementGrid>("AchievementGrid", panels.AchievementsPanel.transform);
        grid.PrefabSlot = Prefabs.AchievementSlot;
        // The achievements panel starts inactive, so the leaderboard grid is what shows first.
        panels.AchievementsPanel.SetActive(false);
        Button("Achievements", screen, panels.GoToAchievement);
        Button("Leaderboard", screen, panels.GoToLeadearboard);
    }

    static void ResultsScreen(MenuManager manager, Transform screen)
    {
        UIResults results = screen.gameObject.AddComponent<UIResults>();
        results.ScrollRectsToDeactivate = new ScrollRect[0];
        manager.ResultsScreen = results;
        // The nine text fields are created by the same name as UIResults' public fields.
        foreach (string text in new[] { "KilledBy", "Kills", "Score", "TimeAlive", "LeaderboardTime", "ExperienceGain", "ExperienceCount", "CurrentLevel", "NextLevel" })
        {
            // GetField needs a public instance field of exactly that name; otherwise it returns
            // null and SetValue throws.
            typeof(UIResults).GetField(text).SetValue(results, Tmp(text, screen));
        }
        results.ResultBundle = Go("ResultBundle", screen);
        results.TryWeapon = Add<UITryVideo>("TryWeapon", results.ResultBundle.transform);
        results.BigBundle = BigBundle("ResultBigBundle", results.ResultBundle.transform, true);
        results.WatchAd = Add<UIResultAd>("WatchAd", results.ResultBundle.transform);
        // The ad is worth 5 gems.
        results.WatchAd.Gems = 5;
        Button("Watch Ad", results.WatchAd.transform, results.WatchAd.WatchVideo);
        Button("Try Weapon", results.TryWeapon.transform, results.OnClickVideo);
        // The daily quests open with the results and count the game's kills as their opening clip ends.
        UIDailyMission dailies = Add<UIDailyMission>("Dailies", screen);
        Animator opening = dailies.gameObject.AddComponent<Animator>();
        opening.DefaultState = "A_UI_DailyMissionOpen";
        opening.AddEvent(opening.DefaultState, 0.5f, "UpdateDaily");
        dailies.UIDailys = new List<UIDailyQuest>();
        // Three quests, Daily1 to Daily3, each with Quest and Reward texts and a Delay of 1.
        for (int i = 0; i < 3; i++)
        {
            UIDailyQuest quest = Add<UIDailyQuest>("Daily" + (i + 1), dailies.transform);
            quest.DailyQuest = Text("Quest", quest.transform);
            quest.DailyReward = Text("Reward", quest.transform);
            quest.Delay = 1;
            dailies.UIDailys.Add(quest);
        }
        dailies.DailyPanelCompleted = Add<UIDailyCompleted>("DailyCompleted", dailies.transform);
        foreach (UIDailyQuest quest in dailies.UIDailys)
        {
            // The completed clip opens the reward panel.
            UIAnimNextDaily next = Add<UIAnimNextDaily>("CompletedAnim", quest.transform);
            next.DailyPanelCompleted = dailies.DailyPanelCompleted;
            quest.DailyCompletedAnim = next.gameObject.AddComponent<Animator>();
            // The event named ShowUIDailyCompleted fires at 0.5 in the completed clip.
            quest.DailyCompletedAnim.AddEvent("A_UI_DailyMissionCompleted", 0.5f, "ShowUIDailyCompleted");
        }
        Button("Next", dailies.DailyPanelCompleted.transform, dailies.DailyPanelCompleted.NextDaily);
        // The completed panel is hidden after its Next button is added.
        dailies.DailyPanelCompleted.gameObject.SetActive(false);
        // CloseDailies only deactivates the dailies object, and it starts hidden.
        dailies.ExitButton = Button("CloseDailies", dailies.transform, () => dailies.gameObject.SetActive(false)).gameObject;
        dailies.ExitButton.SetActive(false);
        dailies.gameObject.SetActive(false);
        // The dailies object is the one entry in ObjectsToDeactivate.
        results.ObjectsToDeactivate = new[] { dailies.gameObject };

        Button("Respawn", screen, results.OnClickRespawn);
        Button("Menu", screen, results.OnClickMenu);
        // The two login buttons reuse names of buttons on the Main screen. Commands.Click takes
        // the first clickable object of a name, so while both screens are on screen either one may
        // be clicked.
        Button("Google", screen, results.OnClickGoogle);
        Button("Facebook", screen, results.OnClickFacebook);
    }

    static void ChestScreen(Transform screen)
    {
        RewardsManager rewards = screen.gameObject.AddComponent<RewardsManager>();
        // Five sprites, named by ChestRarity values 0 to 4.
        rewards.ChestsSprites = new Sprite[5];
        for (int i = 0; i < rewards.ChestsSprites.Length; i++) rewards.ChestsSprites[i] = new Sprite { name = ((ChestRarity)i).ToString() };
        rewards.MedalPrefab = Prefabs.MenuMedal;
        rewards.GemPrefab = Prefabs.MenuGem;
        rewards.SkinPrefab = Prefabs.MenuSkin;
        rewards.ChestRewardsCamMovement = Add<CameraChestRewards>("ChestCamera", screen);
        rewards.UIRewards = new List<UIReward>();

        RewardChestFX fx = Add<RewardChestFX>("RewardChestFX", screen);
        fx.RewardManager = rewards;
        // One effect a kind of reward, in the order that RewardChestFX reads them.
        fx.Fxs = new[] { "CommonWeapon", "RareWeapon", "Epic", "Medals", "Gems", "LegendaryWeapon" }
            .Select(n => Prefab(n + "Fx", go => go.AddComponent<ParticleSystem>()))
            .Select(effect => new RewardChestFX.RewardFxPrefab { Fx = effect, TrailFx = effect }).ToList();
        rewards.RewardsTransform = Go("RewardSlots", screen).transform;
        // For slots 1 to 4 this makes three objects: Slot i under the effect, RewardSlot i with an
        // Item child under RewardSlots, and a hidden UIReward card under Slot i. The cards go into
        // UIRewards in slot order.
        for (int i = 1; i <= 4; i++)
        {
            Transform slot = Go("Slot" + i, fx.transform).transform;
            Go("Item", Go("RewardSlot" + i, rewards.RewardsTransform).transform);
            UIReward card = Add<UIReward>("Reward" + i, slot);
            card.Name = Tmp("Name", card.transform);
            card.RewardCount = Tmp("Count", card.transform);
            card.gameObject.SetActive(false);
            rewards.UIRewards.Add(card);
        }

        // Four chest animators, named after ChestRarity values 0 to 3 plus "Chest", such as a
        // value's name followed by "Chest".
        fx.ChestAnimators = new Animator[4];
        for (int i = 0; i < fx.ChestAnimators.Length; i++)
        {
            Animator chest = Add<Animator>(((ChestRarity)i) + "Chest", screen);
            // The opening clip shows each reward in turn, then the texts.
            for (int slot = 1; slot <= 4; slot++) chest.AddEvent("A_ChestOpening", 0.3f * slot, "InstantiateFx", slot, fx.gameObject);
            // The four InstantiateFx events fall at 0.3, 0.6, 0.9 and 1.2, each passing its slot
            // number, so PlayP3 at 1.5 comes after the last reward.
            chest.AddEvent("A_ChestOpening", 1.5f, "PlayP3", null, fx.gameObject);
            fx.ChestAnimators[i] = chest;
        }

        Button("CloseChest", screen, rewards.CloseChest);
    }

    static UIFriendsPanel Notifications(Transform menu)
    {
        NotificationManager notifications = Go("Notifications", menu).AddComponent<NotificationManager>();
        Transform root = notifications.transform;

        UILevelUpNotif levelUp = Add<UILevelUpNotif>("LevelUp", root);
        notifications.LevelUp = levelUp.gameObject;
        notifications.LevelUpAnim = levelUp.gameObject.AddComponent<Animator>();
        levelUp.LevelText = Tmp("Level", levelUp.transform);
        // AnimTime is 0 for the level-up popup.
        levelUp.AnimTime = 0;
        Button("CloseLevelUp", levelUp.transform, levelUp.ClosePopup);

        notifications.RedeemCouponPopup = Add<RedeemPopup>("Redeem", root);
        Button("CloseRedeem", notifications.RedeemCouponPopup.transform, notifications.RedeemCouponPopup.Close);
        notifications.RedeemCouponPopup.gameObject.SetActive(false);

        UIFriendNotif friend = Add<UIFriendNotif>("FriendRequest", root);
        notifications.FriendRequest = friend.gameObject;
        friend.NotificationAnim = friend.gameObject.AddComponent<Animator>();
        // CloseRequest fires at 0.3 in the close clip.
        friend.NotificationAnim.AddEvent("A_UI_NotificationClose", 0.3f, "CloseRequest");
        // The three friend panels are UIInfo objects, each with a Name text. Accept and Decline
        // sit on the request panel.
        friend.FriendOnline = Info("FriendOnline", friend.transform);
        friend.FriendRequest = Info("FriendRequestInfo", friend.transform);
        Button("Accept", friend.FriendRequest.transform, friend.Accept);
        Button("Decline", friend.FriendRequest.transform, friend.Decline);
        friend.FriendNewRequestSent = Info("FriendRequestSent", friend.transform);

        notifications.TutorialCompleted = Go("TutorialCompleted", root);
        Tmp("Text", notifications.TutorialCompleted.transform, "Tutorial completed!");
        Button("CloseTutorialCompleted", notifications.TutorialCompleted.transform, notifications.ClosePopupFreeChest);
        // TutorialCompleted, LoginPopup and ShopPopup are each hidden after their buttons are
        // added.
        notifications.TutorialCompleted.SetActive(false);

        notifications.LoginPopup = Go("LoginPopup", root);
        Button("CloseLogin", notifications.LoginPopup.transform, () => MenuManager.Get.CloseLoginPopup());
        notifications.LoginPopup.SetActive(false);

        notifications.ShopPopup = Add<UIShopPopup>("ShopPopup", root);
        Button("Confirm", notifications.ShopPopup.transform, notifications.ShopPopup.Confirm);
        Button("Cancel", notifications.ShopPopup.transform, notifications.ShopPopup.Cancel);
        notifications.ShopPopup.gameObject.SetActive(false);

        notifications.ReconnectAnim = Go("Reconnect", root, typeof(Animator), typeof(CanvasGroup)).GetComponent<Animator>();
        // Commands.Clickable rejects any control under a CanvasGroup that does not block raycasts.
        // While this stays false, the Reconnect button cannot be clicked through the click
        // command.
        notifications.ReconnectAnim.GetComponent<CanvasGroup>().blocksRaycasts = false;
        Button("Reconnect", notifications.ReconnectAnim.transform, notifications.HideReconnect);

        // The friends panel is parented to the menu, not to Notifications.
        UIFriendsPanel friends = Add<UIFriendsPanel>("FriendsPanel", menu);
        // These two toggles have no group, so click flips them. Turning RequestsList on sets
        // FriendsList off, which calls Refresh.
        friends.FriendsToggle = Toggle("FriendsList", friends.transform, null, on => friends.Refresh(), true);
        Toggle("RequestsList", friends.transform, null, on => { friends.FriendsToggle.isOn = !on; });
        friends.NewFriendName = Add<InputField>("NewFriendName", friends.transform);
        // The field's text component is a Text child. The type command sets the field's text
        // directly.
        friends.NewFriendName.textComponent = Text("Text", friends.NewFriendName.transform);
        Button("AddFriend", friends.transform, friends.AddFriendByName);
        friends.Rows = Go("Rows", friends.transform).transform;
        friends.RowPrefab = Prefabs.FriendRow;
        return friends;
    }

    /// <summary>
    /// Makes a UIInfo with a Name text and returns its GameObject.
    /// </summary>
    static GameObject Info(string name, Transform parent)
    {
        UIInfo info = Add<UIInfo>(name, parent);
        info.PlayerName = Text("Name", info.transform);
        return info.gameObject;
    }
}
