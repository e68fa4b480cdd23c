/*
 * Wraps the PlayFab client API for the game as one persistent instance. Start logs in with a
 * custom id kept in the cookie; every login ends in OnLogin, which fills PlayerData, settles the
 * player's display name and then calls LoadData. LoadData fires several requests at once and
 * counts them in mPendingLoads, so Loaded runs its first-login steps and raises DataLoaded only
 * once the last reply or error is back. The other methods post changes such as currencies,
 * purchases, Cloud Script calls, chests and friends, and report through events or callbacks, while
 * most errors are only logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Persistent singleton, the game's client of the PlayFab backend. On start it logs in as a guest
/// with the custom id kept in the cookie, then loads title data, store, inventory, currencies and
/// user data into TitleData and PlayerData. The other calls send the player's changes and raise an
/// event, or call back, when the backend answers.
/// </summary>
public class PlayFabServer : MonoBehaviour
{
    const string STORE_ID = "Main";

    private static PlayFabServer sInstance;
    public static PlayFabServer Get
    {
        get { return sInstance; }
    }

    public event Action<List<string>> AchievementsReceived;
    public event Action<string, List<RewardsManager.ItemInstance>, Dictionary<string, uint>> ChestOpened;
    public event Action DataLoaded;
    public event Action<List<UILeaderboardSlot.PlayerLeaderboardEntry>> LeaderboardUpdated;
    public event Action<UILeaderboardSlot.PlayerLeaderboardEntry> PlayerLeaderboardUpdated;
    public event Action<Friend> RequestFriends;
    public event Action StoreItemsReceived;

    public string TitleId
    {
        get { return PlayFabSettings.TitleId; }
    }

    public string PlayFabId { get; private set; }

    public IEnumerable<StoreItemInfo> StoreItems
    {
        get { return mStoreItems; }
    }

    /// <summary>
    /// Replaced as a whole each time the store loads; StoreItems reads the latest list.
    /// </summary>
    List<StoreItemInfo> mStoreItems = new List<StoreItemInfo>();
    List<CatalogItem> mCatalog = new List<CatalogItem>();
    /// <summary>
    /// Load requests still awaited, shared by every overlapping LoadData call; Loaded takes one off
    /// per reply or error.
    /// </summary>
    int mPendingLoads;
    /// <summary>
    /// Set when a store load starts, so the completion that brings the counter to zero also raises
    /// StoreItemsReceived.
    /// </summary>
    bool mLoadingStore;
    /// <summary>
    /// Sequence number of the latest leaderboard request; replies to older numbers are dropped.
    /// </summary>
    int mLeaderboardRequest;

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        ConnectToPlayfab();
    }

    public bool IsLoggedIn()
    {
        return PlayFabId != null && PlayFabClientAPI.IsClientLoggedIn();
    }

    // -------------------------------------------------------------------- login

    /// <summary>
    /// Logs in as a guest with the device's custom id, made and kept in the cookie on first start.
    /// </summary>
    public void ConnectToPlayfab()
    {
        PlayerData.CookieData cookie = PlayerData.Get.MyCookieData;
        // The id is a new GUID written as 32 hex digits without hyphens, saved before the login
        // call so later starts reuse the same account even if this login fails.
        if (string.IsNullOrEmpty(cookie.CustomId))
        {
            cookie.CustomId = Guid.NewGuid().ToString("N");
            DataAccess.SaveCookie(cookie);
        }

        // A guest login passes no first name, so OnLogin keeps any name already stored on the
        // account.
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { TitleId = TitleId, CustomId = cookie.CustomId, CreateAccount = true },
            result => OnLogin(result, true, cookie.CustomId, null), OnLoginError);
    }

    public void LoginWithFacebook(string firstName)
    {
        AccessToken token = AccessToken.CurrentAccessToken;
        // Without a Facebook token there is nothing to log in with, so only the waiting panel is
        // closed.
        if (token == null)
        {
            MenuManager.Get.EnableWaitingPanel(false);
            return;
        }

        PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { TitleId = TitleId, AccessToken = token.TokenString, CreateAccount = true },
            result => OnLogin(result, false, token.UserId, firstName), OnLoginError);
    }

    /// <summary>
    /// The Google sign-in: the account of the Google id. The e-mail's name is the player's name.
    /// </summary>
    public void LoginWithCustomId(string id, string email, string idToken)
    {
        // The name is the text before the first '@'; without an e-mail it stays null and OnLogin
        // keeps any stored name.
        string name = string.IsNullOrEmpty(email) ? null : email.Split('@')[0];
        // The backend custom id carries the google- prefix, while PlayerData.CustomId receives the
        // bare id.
        PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { TitleId = TitleId, CustomId = "google-" + id, CreateAccount = true },
            result => OnLogin(result, false, id, name), OnLoginError);
    }

    /// <summary>
    /// Every login path ends here. It calls PlayerData.NewAccount, records the login fields, then
    /// reads the stored Name: the data load starts either at once or after SetName has stored a new
    /// name.
    /// </summary>
    void OnLogin(LoginResult result, bool guest, string customId, string firstName)
    {
        PlayFabId = result.PlayFabId;

        PlayerData data = PlayerData.Get;
        data.NewAccount();
        data.UserId = result.PlayFabId;
        data.CustomId = customId;
        data.IsGuest = guest;
        data.NewUser = result.NewlyCreated;
        data.LoginTime = DateTime.UtcNow;
        AnalyticsEvents.Get.LogSuccessConnectionEvent();

        UpdateUserData(new Dictionary<string, string> { { "LoginTime", data.LoginTime.ToString() } });

        PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = PlayFabId, Keys = new List<string> { "Name" } }, names =>
        {
            UserDataRecord name;
            // A stored name is kept when there is no first name to check, or when its part before
            // '#' equals it. Example: first name Kim with stored Kim#4821 keeps Kim#4821; stored
            // Max#1234 makes a new Kim#NNNN.
            if (names.Data.TryGetValue("Name", out name) && (firstName == null || name.Value.Split('#')[0] == firstName))
            {
                data.Name = name.Value;
                LoadData(true, true, true);
            }
            else
            {
                // The tag runs from 1000 to 9999, as Random.Range excludes its int upper bound;
                // without a first name PlayerData's random name is used instead.
                SetName(string.IsNullOrEmpty(firstName) ? data.GetRandomName() : firstName + "#" + UnityEngine.Random.Range(1000, 10000));
            }
        }, OnError);
    }

    /// <summary>
    /// The player's name with its tag, also the name that others find them by.
    /// </summary>
    void SetName(string name)
    {
        // This display name is what AddFriend looks players up by. Success stores it in PlayerData
        // and user data and starts the full load; on any error the call repeats with the part
        // before '#' and a fresh four-digit tag, so a name without a tag gets one.
        PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name }, result =>
        {
            PlayerData.Get.Name = result.DisplayName;
            UpdateUserData(new Dictionary<string, string> { { "Name", result.DisplayName } });
            LoadData(true, true, true);
        }, error => SetName(name.Split('#')[0] + "#" + UnityEngine.Random.Range(1000, 10000)));
    }

    /// <summary>
    /// A failed login leaves the data unloaded; the waiting panel is closed and a reconnect prompt
    /// shown, each only if its manager exists.
    /// </summary>
    void OnLoginError(PlayFabError error)
    {
        Debug.LogWarning("PlayFab login failed: " + error.GenerateErrorReport());
        if (MenuManager.Get != null)
        {
            MenuManager.Get.EnableWaitingPanel(false);
        }
        if (NotificationManager.Get != null)
        {
            NotificationManager.Get.ShowReconnect();
        }
    }

    /// <summary>
    /// Used where callers need no failure callback: the error is only logged.
    /// </summary>
    void OnError(PlayFabError error)
    {
        Debug.LogWarning("PlayFab: " + error.GenerateErrorReport());
    }

    // -------------------------------------------------------------------- loading

    /// <summary>
    /// Loads title data with the store, the inventory with the currencies, and the user data with
    /// the friends, as asked; DataLoaded is raised once all have come. The first load logs the
    /// player in PlayerData.
    /// </summary>
    public void LoadData(bool titleData, bool inventory, bool userData)
    {
        // Title data counts two pending loads, its own request and the store, which LoadStore
        // finishes with one Loaded after its two chained requests.
        if (titleData)
        {
            mPendingLoads += 2;
            PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(), result =>
            {
                TitleData.Get.Load(result.Data);
                Loaded();
            }, OnLoadError);
            LoadStore();
        }

        if (inventory)
        {
            mPendingLoads++;
            PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), result =>
            {
                OnInventory(result);
                Loaded();
            }, OnLoadError);
        }

        if (userData)
        {
            // User data counts three loads: server time, the user data records and the friends
            // list.
            mPendingLoads += 3;
            PlayFabClientAPI.GetTime(new GetTimeRequest(), result =>
            {
                PlayerData.Get.ServerTime = result.Time;
                PlayerData.Get.RefreshDay();
                Loaded();
            }, OnLoadError);
            PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = PlayFabId }, result =>
            {
                // Records are flattened to their string values, plus a LastUpdate key in
                // round-trip o format taken from when FirstOffer was last written.
                Dictionary<string, string> data = result.Data.ToDictionary(p => p.Key, p => p.Value.Value);
                // The daily offers were last drawn when their record was last written.
                UserDataRecord offers;
                if (result.Data.TryGetValue("FirstOffer", out offers))
                {
                    data["LastUpdate"] = offers.LastUpdated.ToString("o");
                }
                PlayerData.Get.SetUserData(data);
                Loaded();
            }, OnLoadError);
            PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), result =>
            {
                OnFriends(result.Friends);
                Loaded();
            }, OnLoadError);
        }
    }

    /// <summary>
    /// A failed request still counts as arrived, so one error cannot hold back DataLoaded; whatever
    /// it would have filled stays as it was.
    /// </summary>
    void OnLoadError(PlayFabError error)
    {
        OnError(error);
        Loaded();
    }

    void Loaded()
    {
        // Example: LoadData(true, true, true) from zero sets the counter to 6 and only the sixth
        // reply gets past here. A LoadData started before then adds to the same counter, so both
        // finish together.
        if (--mPendingLoads > 0)
        {
            return;
        }

        // The first complete load runs the login steps: dailies, PlayerData.Logged, closing the
        // waiting panel and refreshing shop offers; they are skipped while PlayerData.DataLoaded
        // is true.
        if (!PlayerData.Get.DataLoaded)
        {
            PlayerData.Get.EnsureDailies();
            PlayerData.Get.Logged();
            if (MenuManager.Get != null)
            {
                MenuManager.Get.EnableWaitingPanel(false);
            }
            if (ShopMenu.Get != null)
            {
                ShopMenu.Get.RefreshUserOffers();
            }
        }

        // Achievements are rebuilt on every completed load, even one that only reloaded the
        // inventory.
        if (AchievementsReceived != null)
        {
            AchievementsReceived(GetAchievements());
        }

        if (DataLoaded != null)
        {
            DataLoaded();
        }

        if (mLoadingStore)
        {
            mLoadingStore = false;
            if (StoreItemsReceived != null)
            {
                StoreItemsReceived();
            }
        }
    }

    void LoadStore()
    {
        // Store entries are matched against the catalog, so it is fetched first; a failure in
        // either step calls Loaded once, matching the one count the store took.
        mLoadingStore = true;
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(), catalog =>
        {
            mCatalog = catalog.Catalog;
            PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest { StoreId = STORE_ID }, store =>
            {
                mStoreItems = store.Store.Select(ToStoreItem).Where(item => item != null).ToList();
                Loaded();
            }, OnLoadError);
        }, OnLoadError);
    }

    StoreItemInfo ToStoreItem(StoreItem item)
    {
        // Entries with no catalog match return null and are dropped by LoadStore.
        CatalogItem c = mCatalog.Find(x => x.ItemId == item.ItemId);
        if (c == null)
        {
            return null;
        }

        uint price;
        StoreItemInfo info = new StoreItemInfo { Id = c.ItemId, Name = c.DisplayName, ItemClass = c.ItemClass };
        // GemPrice comes from the HD price and RealMoneyPrice from the RM price; a missing price
        // leaves the field unset.
        if (item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue("HD", out price))
            info.GemPrice = (int)price;
        if (item.RealCurrencyPrices != null && item.RealCurrencyPrices.TryGetValue("RM", out price))
            info.RealMoneyPrice = price;
        if (c.Bundle != null && c.Bundle.BundledItems != null)
            info.Items = c.Bundle.BundledItems;
        if (c.Bundle != null && c.Bundle.BundledVirtualCurrencies != null)
            info.VirtualCurrencies = c.Bundle.BundledVirtualCurrencies;
        return info;
    }

    /// <summary>
    /// Each achievement of the title data, followed by the player's count and claimed tiers kept
    /// in the user data "Achievements" as "id:count:claimed".
    /// </summary>
    List<string> GetAchievements()
    {
        // Progress maps each id to count;claimed. Example: a1:5:2;b2:1:0 gives a1 to 5;2 and b2 to
        // 1;0; an entry without exactly three parts, such as an empty one, is skipped.
        Dictionary<string, string> progress = new Dictionary<string, string>();
        foreach (string entry in PlayerData.Get.MyUserData.Achievements.Split(';'))
        {
            string[] p = entry.Split(':');
            if (p.Length == 3)
            {
                progress[p[0]] = p[1] + ";" + p[2];
            }
        }

        List<string> achievements = new List<string>();
        foreach (string row in TitleData.Get.Achievements)
        {
            // The id is the row's first ';' field; the row gets the player's two fields appended,
            // or 0;0 without progress, so a1;... becomes a1;...;5;2.
            string id = row.Split(';')[0];
            string player;
            achievements.Add(row + ";" + (progress.TryGetValue(id, out player) ? player : "0;0"));
        }
        return achievements;
    }

    /// <summary>
    /// Reloads the inventory and the currencies, then raises DataLoaded.
    /// </summary>
    public void GetInventory()
    {
        LoadData(false, true, false);
    }

    void OnInventory(GetUserInventoryResult result)
    {
        PlayerData.Get.SetCurrencies(result.VirtualCurrency);

        VirtualCurrencyRechargeTime recharge;
        // Seconds until DC recharges, or 0 when the inventory reports no recharge for it.
        double dailySeconds = result.VirtualCurrencyRechargeTimes.TryGetValue("DC", out recharge) ? recharge.SecondsToRecharge : 0;
        PlayerData.Get.SetInventory(result.Inventory.Select(ToItem).ToList(), dailySeconds);
    }

    static RewardsManager.ItemInstance ToItem(ItemInstance item)
    {
        return new RewardsManager.ItemInstance
        {
            ItemId = item.ItemId,
            ItemInstanceId = item.ItemInstanceId,
            ItemClass = item.ItemClass,
            DisplayName = item.DisplayName,
            RemainingUses = item.RemainingUses,
            UsesIncrementedBy = item.UsesIncrementedBy,
        };
    }

    // -------------------------------------------------------------------- user data

    public void GetUserData(string userId, List<string> keys, Action<Dictionary<string, string>> callback)
    {
        // The callback gets each record's value by key and is not called on error.
        PlayFabClientAPI.GetUserData(new GetUserDataRequest { PlayFabId = userId, Keys = keys },
            result => callback(result.Data.ToDictionary(p => p.Key, p => p.Value.Value)), OnError);
    }

    public void UpdateUserData(Dictionary<string, string> data)
    {
        // No success callback; failures are only logged.
        PlayFabClientAPI.UpdateUserData(new UpdateUserDataRequest { Data = data }, null, OnError);
    }

    public void UpdateStatistics(Dictionary<string, int> statistics)
    {
        PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest
        {
            Statistics = statistics.Select(p => new StatisticUpdate { StatisticName = p.Key, Value = p.Value }).ToList(),
        }, null, OnError);
    }

    // -------------------------------------------------------------------- currencies and items

    public void AddCurrency(string currency, int amount)
    {
        AddCurrency(currency, amount, false);
    }

    /// <summary>
    /// Adds to a currency on the backend, or takes away with a negative amount; the counters show
    /// the new balance when it comes, at once with directSet.
    /// </summary>
    public void AddCurrency(string currency, int amount, bool directSet)
    {
        Action<ModifyUserVirtualCurrencyResult> done = result => PlayerData.Get.SetCurrency(result.VirtualCurrency, result.Balance, directSet);
        // A negative amount is sent as a subtraction of its absolute value, so -50 subtracts 50
        // and 0 goes through the add call. Either way PlayerData gets the balance the backend
        // returns.
        if (amount >= 0)
            PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = amount }, done, OnError);
        else
            PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = currency, Amount = -amount }, done, OnError);
    }

    public void AddCurrency(string currency, int amount, int directSet)
    {
        AddCurrency(currency, amount, directSet != 0);
    }

    /// <summary>
    /// Buys a store item with gems; done tells whether the backend sold it.
    /// </summary>
    public void PurchaseItem(StoreItemInfo item, Action<bool> done)
    {
        // The price sent is the HD price read when the store last loaded. GetInventory only starts
        // the reload, so done(true) runs before the new items arrive; DataLoaded tells when they
        // have.
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { StoreId = STORE_ID, ItemId = item.Id, VirtualCurrency = "HD", Price = item.GemPrice }, result =>
        {
            GetInventory();
            done(true);
        }, error =>
        {
            OnError(error);
            done(false);
        });
    }

    /// <summary>
    /// Adds cards to a weapon the player holds.
    /// </summary>
    public void AddFragments(string itemInstanceId, int count)
    {
        CloudScript("AddFragments", new Dictionary<string, object> { { "ItemInstanceId", itemInstanceId }, { "Count", count } }, null);
    }

    /// <summary>
    /// Pays the medals spent on a daily offer and takes its cards, then records what was bought of
    /// the offer.
    /// </summary>
    public void BuyFragments(string weaponName, int offerIndex, int basePrice, int spent, int count, Action callback)
    {
        // offerIndex picks the user-data key for that offer, so it must be 0, 1 or 2.
        string[] countKeys = { "FirstOfferCount", "SecondOfferCount", "ThirdOfferCount" };
        CloudScript("BuyFragments", new Dictionary<string, object> { { "ItemId", weaponName }, { "Count", count }, { "Price", spent } }, result =>
        {
            // The count stored is PlayerData's OffersBought value for the offer when the reply
            // arrives, not a value the script returns.
            UpdateUserData(new Dictionary<string, string> { { countKeys[offerIndex], PlayerData.Get.MyUserData.OffersBought[offerIndex].ToString() } });
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Pays the bundle's gems and takes its skins, chests, weapon cards and medals.
    /// </summary>
    public void BuyBundle(ShopBundle bundle)
    {
        // A chest's Index selects one of these four ids, so it must be 0 to 3.
        string[] chests = { "DailyChest", "BronzeChest", "SilverChest", "GoldChest" };
        Dictionary<string, int> items = new Dictionary<string, int>();
        int medals = 0;
        foreach (BundleItem item in bundle.Content)
        {
            // Skins and weapons go by name, chests by id, and soft currency is summed into one
            // medal total; other item types add nothing.
            string itemId = null;
            switch (item.Type)
            {
                case BundleItemType.Skin:
                    itemId = SkinsManager.Get.Skins[item.Index].Name;
                    break;
                case BundleItemType.Chest:
                    itemId = chests[item.Index];
                    break;
                case BundleItemType.Weapon:
                    itemId = WeaponsManager.Get.Weapons[item.Index].name;
                    break;
                case BundleItemType.SoftCurrency:
                    medals += item.Quantity;
                    break;
            }
            if (itemId != null)
            {
                items[itemId] = item.Quantity;
            }
        }

        // On success the bundle is marked bought in user data and the inventory reloaded; on
        // failure neither happens.
        CloudScript("BuyBundle", new Dictionary<string, object> { { "Price", bundle.Price }, { "Items", items }, { "Medals", medals } }, result =>
        {
            UpdateUserData(new Dictionary<string, string> { { "BundleBought", true.ToString() } });
            GetInventory();
        });
    }

    /// <summary>
    /// The level-up chest comes with the next inventory.
    /// </summary>
    public void LevelUp(int level)
    {
        CloudScript("LevelUp", new Dictionary<string, object> { { "Level", level } }, result => GetInventory());
    }

    public void UpdateDailyScore(string skin, string weapon, int score)
    {
        CloudScript("UpdateDailyScore", new Dictionary<string, object> { { "Skin", skin }, { "Weapon", weapon }, { "Score", score } }, null);
    }

    void CloudScript(string function, Dictionary<string, object> parameters, Action<object> done)
    {
        // done gets the script's return value only on success; on error it is not called.
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest { FunctionName = function, FunctionParameter = parameters }, result =>
        {
            if (done != null)
            {
                done(result.FunctionResult);
            }
        }, OnError);
    }

    // -------------------------------------------------------------------- chests

    public void OpenChest(string chestId)
    {
        Unlock(chestId, chestId, null);
    }

    /// <summary>
    /// A free chest costs a free ticket.
    /// </summary>
    public void OpenFreeChest(string chestId)
    {
        // One FT is subtracted first; the chest opens only if that succeeds.
        PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { VirtualCurrency = "FT", Amount = 1 },
            result => Unlock(chestId, chestId, null), OnError);
    }

    /// <summary>
    /// The daily chest is bought with the daily chest currency, then opened.
    /// </summary>
    public void OpenFreeChestWithKey(string chestId, string keyId)
    {
        // A DailyChest is bought from the Daily store for one DC, and the first granted item's
        // instance id is the container unlocked, with the key if given.
        PlayFabClientAPI.PurchaseItem(new PurchaseItemRequest { StoreId = "Daily", ItemId = "DailyChest", VirtualCurrency = "DC", Price = 1 },
            result => Unlock(chestId, result.Items[0].ItemInstanceId, keyId), OnError);
    }

    void Unlock(string chestId, string instanceId, string keyId)
    {
        // An empty key id is sent as null. ChestOpened gets the caller's chest id, not the
        // instance id, with the granted items and currency amounts.
        PlayFabClientAPI.UnlockContainerInstance(new UnlockContainerInstanceRequest { ContainerItemInstanceId = instanceId, KeyItemInstanceId = string.IsNullOrEmpty(keyId) ? null : keyId }, result =>
        {
            if (ChestOpened != null)
            {
                ChestOpened(chestId, result.GrantedItems.Select(ToItem).ToList(), result.VirtualCurrency);
            }
        }, OnError);
    }

    // -------------------------------------------------------------------- leaderboards and news

    public void GetLeaderboard(string userId, string statistic, int start, int count, int onlyFriends)
    {
        // Only the reply to the latest request is raised: an earlier one is for another filter.
        int request = ++mLeaderboardRequest;
        // Each call captures its own number, and a reply is raised only if no later call has
        // started. Example: calls 4 and 5 overlap, so only call 5's reply reaches
        // LeaderboardUpdated.
        Action<GetLeaderboardResult> done = result =>
        {
            if (request == mLeaderboardRequest && LeaderboardUpdated != null)
            {
                LeaderboardUpdated(result.Leaderboard.Select(ToEntry).ToList());
            }
        };

        if (onlyFriends != 0)
            PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest { StatisticName = statistic, StartPosition = start, MaxResultsCount = count }, done, OnError);
        else
            PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest { StatisticName = statistic, StartPosition = start, MaxResultsCount = count }, done, OnError);
    }

    /// <summary>
    /// The player's own place; one who has no value yet has 0, after everyone else.
    /// </summary>
    public void GetPlayerLeaderboardPVP(string statistic)
    {
        PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest { StatisticName = statistic, PlayFabId = PlayFabId, MaxResultsCount = 1 }, result =>
        {
            // Only one entry around the player is asked for. If it is not the player, an entry
            // with value 0 is made at a position equal to the number of entries returned.
            PlayerLeaderboardEntry mine = result.Leaderboard.Find(e => e.PlayFabId == PlayFabId)
                ?? new PlayerLeaderboardEntry { PlayFabId = PlayFabId, DisplayName = PlayerData.Get.Name, StatValue = 0, Position = result.Leaderboard.Count };
            if (PlayerLeaderboardUpdated != null)
            {
                PlayerLeaderboardUpdated(ToEntry(mine));
            }
        }, OnError);
    }

    static UILeaderboardSlot.PlayerLeaderboardEntry ToEntry(PlayerLeaderboardEntry e)
    {
        return new UILeaderboardSlot.PlayerLeaderboardEntry { PlayFabId = e.PlayFabId, DisplayName = e.DisplayName, StatValue = e.StatValue, Position = e.Position };
    }

    public void GetTitleNews(int count, Action<List<News.TitleNewsItem>> callback)
    {
        PlayFabClientAPI.GetTitleNews(new GetTitleNewsRequest { Count = count },
            result => callback(result.News.Select(n => new News.TitleNewsItem { Title = n.Title, Body = n.Body }).ToList()), OnError);
    }

    // -------------------------------------------------------------------- friends

    /// <summary>
    /// Confirmed friends, requests from others ("pending") and requests sent ("requested").
    /// </summary>
    void OnFriends(List<FriendInfo> friends)
    {
        // The three lists are rebuilt from scratch. A confirmed tag goes to Friends as offline,
        // pending to RequestFriends, and anything else is taken as a request this player sent.
        PlayerData data = PlayerData.Get;
        data.Friends.Clear();
        data.RequestFriends.Clear();
        data.AlreadyRequestFriends.Clear();
        foreach (FriendInfo info in friends)
        {
            Friend friend = new Friend(info.FriendPlayFabId, string.Empty, string.Empty, info.TitleDisplayName);
            if (info.Tags.Contains("confirmed"))
            {
                friend.State = FriendState.Offline;
                data.Friends.Add(friend);
            }
            else if (info.Tags.Contains("pending"))
            {
                friend.State = FriendState.Request;
                data.RequestFriends.Add(friend);
            }
            else
            {
                data.AlreadyRequestFriends.Add(friend);
            }
        }
    }

    /// <summary>
    /// Asks a player, by id or by name with tag, to be a friend; SocialManager is told through
    /// RequestFriends.
    /// </summary>
    public void AddFriend(string userId, string player, bool isName)
    {
        // The other player is named by display name or by PlayFab id; the reply only confirms the
        // request, so TellFriend fetches the list to build the Friend.
        AddFriendRequest request = isName ? new AddFriendRequest { FriendTitleDisplayName = player } : new AddFriendRequest { FriendPlayFabId = player };
        PlayFabClientAPI.AddFriend(request, result => TellFriend(isName ? null : player, isName ? player : null),
            error => SocialManager.Get.RequestFriendError(error.ErrorMessage));
    }

    /// <summary>
    /// Accepts a request: asking back confirms the friendship on both sides.
    /// </summary>
    public void AcceptFriend(string userId, string friendId)
    {
        // RequestFriends is raised with the local pending entry, and not at all if PlayerData
        // lacks it.
        PlayFabClientAPI.AddFriend(new AddFriendRequest { FriendPlayFabId = friendId }, result =>
        {
            Friend request = PlayerData.Get.RequestFriends.Find(f => f.UserId == friendId);
            if (request != null && RequestFriends != null)
            {
                RequestFriends(request);
            }
        }, OnError);
    }

    void TellFriend(string friendId, string friendName)
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), result =>
        {
            // Matches by id, or by display name when the request was by name; nothing is raised
            // without a match.
            FriendInfo info = result.Friends.Find(f => f.FriendPlayFabId == friendId || (friendName != null && f.TitleDisplayName == friendName));
            if (info != null && RequestFriends != null)
            {
                RequestFriends(new Friend(info.FriendPlayFabId, string.Empty, string.Empty, info.TitleDisplayName));
            }
        }, OnError);
    }

    /// <summary>
    /// Declines a request, or with delete ends a friendship, on both sides.
    /// </summary>
    public void DeclineRequestFriend(string playerId, bool delete)
    {
        PlayerData.Get.RequestFriends.RemoveAll(f => f.UserId == playerId);
        if (delete)
        {
            PlayerData.Get.Friends.RemoveAll(f => f.UserId == playerId);
            // The other side is told over chat with MessageEnum.DeleteFriend, '|' and this
            // player's user id.
            PhotonChat.Get.SendPrivateMessage(playerId, MessageEnum.DeleteFriend + "|" + PlayerData.Get.UserId);
        }
        // The backend removal runs in both cases, after the local lists have already changed.
        PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest { FriendPlayFabId = playerId }, null, OnError);
    }

    /// <summary>
    /// Checks a request sent: once the other has accepted, they are a friend.
    /// </summary>
    public void GetTagFriend(string userId)
    {
        PlayFabClientAPI.GetFriendsList(new GetFriendsListRequest(), result =>
        {
            // Only a confirmed entry goes to SocialManager; a request still waiting does nothing.
            FriendInfo info = result.Friends.Find(f => f.FriendPlayFabId == userId);
            if (info != null && info.Tags.Contains("confirmed"))
            {
                SocialManager.Get.NewFriend(new Friend(info.FriendPlayFabId, string.Empty, string.Empty, info.TitleDisplayName));
            }
        }, OnError);
    }
}
