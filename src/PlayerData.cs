using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Persistent singleton holding what the game knows of the player: account, currencies, inventory,
/// level, user data and friends, as PlayFabServer loads them, and the cookie kept on the device.
/// Changes made here are sent to the backend through PlayFabServer, and the events tell the menus.
/// </summary>
public class PlayerData : MonoBehaviour
{
    [Serializable]
    public class CookieData
    {
        public string CustomId;
        public string Map = "0";
        public string Mode = "0";
        public bool MusicOn = true;
        public bool TutorialCompleted;
    }

    /// <summary>
    /// A list as JsonUtility writes it: a serializable class with an array field, as TitleData's.
    /// </summary>
    [Serializable]
    class Wrapper<T>
    {
        public T[] Items;
    }

    [Serializable]
    class WeaponLevel
    {
        public string Name;
        public int Level;
    }

    /// <summary>
    /// The player's user data on the backend, one key a field (the offers as First/Second/Third
    /// Offer and OfferCount).
    /// </summary>
    public class UserData
    {
        public string Achievements = string.Empty;
        public bool BundleBought;
        public string FlagUrl = string.Empty;
        public string IAP = string.Empty;
        public string ImageURL = string.Empty;
        public DateTime LastTryWeapon;
        public DateTime LastUpdate;
        public DateTime LastVideo;
        public int[] Offers = { -1, -1, -1 };
        public int[] OffersBought = { 0, 0, 0 };
        public int PrimaryWeapon;
        public ShopBundle ShopBundle;
        public bool ShowFlag;
        public int Skin;
        public int TryWeapon;
        public string UniquePurchases = string.Empty;
    }

    public class CurrencyData
    {
        public int Gems;
        public int Medals;
        public int FreeTicket;
        /// <summary>
        /// Medals picked up in the current game.
        /// </summary>
        public int TemporaryMedals;
    }

    public class InventoryData
    {
        public List<Chest> Chests = new List<Chest>();
        public List<Chest> DailyChests = new List<Chest>();
        public List<SkinInfo> Skins = new List<SkinInfo>();
        public List<WeaponInfo> Weapons = new List<WeaponInfo>();
    }

    public class PlayerStatsData
    {
        public SafeInt Level = 1;
        public int XP;
    }

    public class DailyRewardInfo
    {
        /// <summary>
        /// Daily scores sent today.
        /// </summary>
        public int Tries;
        public DateTime Day;
    }

    static readonly string[] sRandomNames = { "Ace", "Blaze", "Cobra", "Dash", "Echo", "Falcon", "Ghost", "Hawk", "Jinx", "Kilo", "Lynx", "Maverick", "Nova", "Onyx", "Raven", "Shadow", "Titan", "Viper", "Wolf", "Zed" };

    private static PlayerData sInstance;
    public static PlayerData Get
    {
        get { return sInstance; }
    }

    public event Action<int, bool> GemsUpdated;
    public event Action<int, bool> MedalsUpdated;
    public event Action ChestsUpdated;
    public event Action<bool> SkinsUpdated;
    public event Action<bool> WeaponsUpdated;
    public event Action PlayerLogged;

    public string Version = "1.0";
    public string Build = "100";

    public string UserId { get; set; }
    public string CustomId { get; set; }
    public string Name { get; set; }
    public string NickName { get; set; }
    public bool IsGuest { get; set; }
    public bool NewUser { get; set; }
    public bool DataLoaded { get; set; }
    public DateTime LoginTime { get; set; }
    public bool NoAds { get; set; }
    public bool AlternativeCameraAndSpeed { get; set; }
    public OptionMenu.Controls SelectedControls { get; set; }
    public Sprite ProfilePic { get; set; }
    public LobbyPlayer MyPlayer { get; set; }

    public CookieData MyCookieData { get; private set; }
    public UserData MyUserData { get; private set; }
    public CurrencyData Currencies { get; private set; }
    public InventoryData Inventory { get; private set; }
    public PlayerStatsData StatsData { get; private set; }
    public DailyRewardInfo CurrentDailyRewardInfo { get; private set; }

    public List<Friend> Friends { get; private set; }
    public List<Friend> RequestFriends { get; private set; }
    public List<Friend> AlreadyRequestFriends { get; private set; }
    public List<Friend> RecentlyPlayed { get; private set; }

    public bool DailyChestAvailable { get; private set; }

    /// <summary>
    /// Frames per second, averaged over the last second.
    /// </summary>
    public float FPS { get; private set; }

    DateTime mServerTime;
    float mServerTimeAt;
    double mDailyChestTime;
    float mDailyChestTimeAt;
    Dictionary<string, int> mWeaponLevels = new Dictionary<string, int>();

    /// <summary>
    /// The backend's clock, moved on by the time played since it was read.
    /// </summary>
    public DateTime ServerTime
    {
        get { return mServerTime.AddSeconds(Time.realtimeSinceStartup - mServerTimeAt); }
        set { mServerTime = value; mServerTimeAt = Time.realtimeSinceStartup; }
    }

    /// <summary>
    /// Seconds until the next daily chest.
    /// </summary>
    public double DailyChestTimeLeft
    {
        get { return mDailyChestTime - (Time.realtimeSinceStartup - mDailyChestTimeAt); }
    }

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);

        MyCookieData = DataAccess.LoadCookie();
        MyUserData = new UserData();
        Currencies = new CurrencyData();
        Inventory = new InventoryData();
        StatsData = new PlayerStatsData();
        CurrentDailyRewardInfo = new DailyRewardInfo();
        Friends = new List<Friend>();
        RequestFriends = new List<Friend>();
        AlreadyRequestFriends = new List<Friend>();
        RecentlyPlayed = new List<Friend>();
        ServerTime = DateTime.UtcNow;
        IsGuest = true;
    }

    private void Update()
    {
        FPS = Mathf.Lerp(FPS, 1f / Mathf.Max(Time.unscaledDeltaTime, 0.001f), 0.1f);
    }

    /// <summary>
    /// Another account logs in: what was known of the last one goes, until its data is loaded.
    /// </summary>
    public void NewAccount()
    {
        DataLoaded = false;
        MyUserData = new UserData();
        StatsData = new PlayerStatsData();
        CurrentDailyRewardInfo = new DailyRewardInfo();
        mWeaponLevels = new Dictionary<string, int>();
        GameData.Get.Dailies = new List<DailyObjective>();
        NickName = null;
    }

    /// <summary>
    /// The backend has logged the player in and loaded the data: the menus may show it.
    /// </summary>
    public void Logged()
    {
        DataLoaded = true;
        if (PlayerLogged != null)
        {
            PlayerLogged();
        }
    }

    // -------------------------------------------------------------------- currencies

    public void SetCurrencies(Dictionary<string, int> currencies)
    {
        int value;
        Currencies.Gems = currencies.TryGetValue("HD", out value) ? value : 0;
        Currencies.Medals = currencies.TryGetValue("MD", out value) ? value : 0;
        Currencies.FreeTicket = currencies.TryGetValue("FT", out value) ? value : 0;
        DailyChestAvailable = currencies.TryGetValue("DC", out value) && value > 0;
        RaiseGems(0, true);
        RaiseMedals(0, true);
    }

    /// <summary>
    /// The balance the backend answered for a currency.
    /// </summary>
    public void SetCurrency(string currency, int balance, bool directSet)
    {
        switch (currency)
        {
            case "HD":
                int gems = balance - Currencies.Gems;
                Currencies.Gems = balance;
                RaiseGems(gems, directSet);
                break;
            case "MD":
                int medals = balance - Currencies.Medals;
                Currencies.Medals = balance;
                RaiseMedals(medals, directSet);
                break;
            case "FT":
                Currencies.FreeTicket = balance;
                break;
        }
    }

    /// <summary>
    /// Shown at once; the backend takes its own share of the change through its calls.
    /// </summary>
    public void AddGems(int amount)
    {
        Currencies.Gems += amount;
        RaiseGems(amount, false);
    }

    public void AddMedals(int amount)
    {
        Currencies.Medals += amount;
        RaiseMedals(amount, false);
        if (PlayFabServer.Get.IsLoggedIn())
        {
            PlayFabServer.Get.AddCurrency("MD", amount);
        }
    }

    public void SubtractMedals(int amount)
    {
        Currencies.Medals -= amount;
        RaiseMedals(-amount, true);
    }

    void RaiseGems(int amount, bool directSet)
    {
        if (GemsUpdated != null)
        {
            GemsUpdated(amount, directSet);
        }
    }

    void RaiseMedals(int amount, bool directSet)
    {
        if (MedalsUpdated != null)
        {
            MedalsUpdated(amount, directSet);
        }
    }

    // -------------------------------------------------------------------- inventory

    /// <summary>
    /// Rebuilds the inventory from the backend's items: chests, skins and weapons with their cards.
    /// The daily chest is there while the daily chest currency is.
    /// </summary>
    public void SetInventory(List<RewardsManager.ItemInstance> items, double dailyChestSeconds)
    {
        Inventory.Chests.Clear();
        Inventory.DailyChests.Clear();
        List<SkinInfo> skins = new List<SkinInfo>();
        List<WeaponInfo> weapons = new List<WeaponInfo>();

        foreach (RewardsManager.ItemInstance item in items)
        {
            switch (item.ItemClass)
            {
                case "Chest":
                    ChestRarity rarity;
                    if (Enum.TryParse(item.ItemId.Replace("Chest", string.Empty), out rarity))
                    {
                        Inventory.Chests.Add(new Chest(item.ItemInstanceId, rarity, item.RemainingUses ?? 1, false));
                    }
                    break;
                case "SkinInfo":
                    SkinInfo skin = Inventory.Skins.Find(s => s.Name == item.DisplayName);
                    skins.Add(new SkinInfo(item.ItemInstanceId, item.DisplayName, skin != null && skin.New));
                    break;
                case "WeaponInfo":
                    WeaponInfo known = Inventory.Weapons.Find(w => w.Name == item.DisplayName);
                    weapons.Add(new WeaponInfo(item.ItemInstanceId, item.DisplayName, item.RemainingUses ?? 1, GetWeaponLevel(item.DisplayName), known != null && known.New));
                    break;
            }
        }

        Inventory.Skins = skins;
        Inventory.Weapons = weapons;

        if (DailyChestAvailable)
        {
            Inventory.DailyChests.Add(new Chest("DailyChest", ChestRarity.Daily, 1, false));
        }
        mDailyChestTime = dailyChestSeconds;
        mDailyChestTimeAt = Time.realtimeSinceStartup;

        if (ChestsUpdated != null)
        {
            ChestsUpdated();
        }
        RaiseSkins(true);
        RaiseWeapons(true);
    }

    public void RemoveChest(Chest chest)
    {
        if (chest.Rarity == ChestRarity.Daily)
        {
            Inventory.DailyChests.Remove(chest);
            DailyChestAvailable = false;
        }
        else if (--chest.Count <= 0)
        {
            Inventory.Chests.Remove(chest);
        }

        if (ChestsUpdated != null)
        {
            ChestsUpdated();
        }
    }

    public bool HasSkin(string name)
    {
        return Inventory.Skins.Exists(s => s.Name == name);
    }

    public bool HasWeapon(string name)
    {
        return Inventory.Weapons.Exists(w => w.Name == name);
    }

    public WeaponInfo GetWeaponInfo(string name)
    {
        return Inventory.Weapons.Find(w => w.Name == name);
    }

    public int GetWeaponLevel(string name)
    {
        int level;
        return mWeaponLevels.TryGetValue(name, out level) ? level : 1;
    }

    public void AddSkin(string name, bool isNew)
    {
        if (!HasSkin(name))
        {
            Inventory.Skins.Add(new SkinInfo(string.Empty, name, isNew));
        }
        RaiseSkins(false);
    }

    /// <summary>
    /// Adds cards of a weapon; the first cards of a weapon unlock it.
    /// </summary>
    public void AddWeapons(string name, int count)
    {
        WeaponInfo weapon = GetWeaponInfo(name);
        if (weapon == null)
        {
            Inventory.Weapons.Add(new WeaponInfo(string.Empty, name, count, 1, true));
        }
        else
        {
            weapon.Count += count;
        }
        RaiseWeapons(false);
    }

    /// <summary>
    /// Spends the cards and medals of the weapon's next level and takes that level, which the
    /// backend keeps in "WeaponLevels".
    /// </summary>
    public void UpgradeWeapon(WeaponInfo weapon, WeaponUpgrade upgrade)
    {
        weapon.Count -= upgrade.CardsRequired;
        weapon.Level = GetWeaponLevel(weapon.Name) + 1;
        mWeaponLevels[weapon.Name] = weapon.Level;
        SubtractMedals(upgrade.MedalsRequired);
        if (!IsGuest)
        {
            PlayFabServer.Get.AddCurrency("MD", -upgrade.MedalsRequired);
            PlayFabServer.Get.AddFragments(weapon.Id, -upgrade.CardsRequired);
            WeaponLevel[] levels = mWeaponLevels.Select(l => new WeaponLevel { Name = l.Key, Level = l.Value }).ToArray();
            PlayFabServer.Get.UpdateUserData(new Dictionary<string, string> { { "WeaponLevels", Serialization.ObjectToString(new Wrapper<WeaponLevel> { Items = levels }) } });
        }
        RaiseWeapons(false);
    }

    void RaiseSkins(bool refresh)
    {
        if (SkinsUpdated != null)
        {
            SkinsUpdated(refresh);
        }
    }

    void RaiseWeapons(bool refresh)
    {
        if (WeaponsUpdated != null)
        {
            WeaponsUpdated(refresh);
        }
    }

    // -------------------------------------------------------------------- user data

    /// <summary>
    /// Reads the user data that the backend sent.
    /// </summary>
    public void SetUserData(Dictionary<string, string> data)
    {
        string value;
        UserData d = MyUserData;
        if (data.TryGetValue("Achievements", out value)) d.Achievements = value;
        if (data.TryGetValue("BundleBought", out value)) d.BundleBought = bool.Parse(value);
        if (data.TryGetValue("FlagUrl", out value)) d.FlagUrl = value;
        if (data.TryGetValue("IAP", out value)) d.IAP = value;
        if (data.TryGetValue("ImageURL", out value)) d.ImageURL = value;
        if (data.TryGetValue("LastTryWeapon", out value)) d.LastTryWeapon = DateTime.Parse(value);
        if (data.TryGetValue("LastUpdate", out value)) d.LastUpdate = DateTime.Parse(value, null, System.Globalization.DateTimeStyles.RoundtripKind);
        if (data.TryGetValue("LastVideo", out value)) d.LastVideo = DateTime.Parse(value);
        if (data.TryGetValue("FirstOffer", out value)) d.Offers[0] = int.Parse(value);
        if (data.TryGetValue("SecondOffer", out value)) d.Offers[1] = int.Parse(value);
        if (data.TryGetValue("ThirdOffer", out value)) d.Offers[2] = int.Parse(value);
        if (data.TryGetValue("FirstOfferCount", out value)) d.OffersBought[0] = int.Parse(value);
        if (data.TryGetValue("SecondOfferCount", out value)) d.OffersBought[1] = int.Parse(value);
        if (data.TryGetValue("ThirdOfferCount", out value)) d.OffersBought[2] = int.Parse(value);
        if (data.TryGetValue("PrimaryWeapon", out value)) d.PrimaryWeapon = int.Parse(value);
        if (data.TryGetValue("ShopBundle", out value)) d.ShopBundle = Serialization.StringToObject<ShopBundle>(value);
        if (data.TryGetValue("ShowFlag", out value)) d.ShowFlag = bool.Parse(value);
        if (data.TryGetValue("Skin", out value)) d.Skin = int.Parse(value);
        if (data.TryGetValue("TryWeapon", out value)) d.TryWeapon = int.Parse(value);
        if (data.TryGetValue("UniquePurchases", out value)) d.UniquePurchases = value;
        if (data.TryGetValue("NoAds", out value)) NoAds = bool.Parse(value);
        if (data.TryGetValue("Level", out value)) StatsData.Level = int.Parse(value);
        if (data.TryGetValue("XP", out value)) StatsData.XP = int.Parse(value);
        if (data.TryGetValue("WeaponLevels", out value)) mWeaponLevels = Serialization.StringToObject<Wrapper<WeaponLevel>>(value).Items.ToDictionary(w => w.Name, w => w.Level);
        if (data.TryGetValue("DailyTries", out value))
        {
            string[] tries = value.Split('|');
            CurrentDailyRewardInfo.Day = DateTime.Parse(tries[0]);
            CurrentDailyRewardInfo.Tries = int.Parse(tries[1]);
        }
        if (data.TryGetValue("Dailies", out value))
        {
            GameData.Get.Dailies = Serialization.StringToObject<Wrapper<DailyObjective>>(value).Items.ToList();
        }
    }

    /// <summary>
    /// The day's tries start again on a new server day.
    /// </summary>
    public void RefreshDay()
    {
        if (CurrentDailyRewardInfo.Day.Date != ServerTime.Date)
        {
            CurrentDailyRewardInfo.Day = ServerTime.Date;
            CurrentDailyRewardInfo.Tries = 0;
        }
    }

    public bool HasAchievement(string name)
    {
        return MyUserData.Achievements.Split(';').Contains(name);
    }

    /// <summary>
    /// Records that the player likes the game's page, or no longer does.
    /// </summary>
    public void FacebookLike(bool like)
    {
        List<string> entries = MyUserData.Achievements.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Where(a => a != "FBLike").ToList();
        if (like)
        {
            entries.Add("FBLike");
        }
        MyUserData.Achievements = string.Join(";", entries);
        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string> { { "Achievements", MyUserData.Achievements } });
    }

    public string GetRandomName()
    {
        return sRandomNames[UnityEngine.Random.Range(0, sRandomNames.Length)] + "#" + UnityEngine.Random.Range(1000, 10000);
    }

    // -------------------------------------------------------------------- level

    /// <summary>
    /// With levelUpLater the caller raises the level itself with LevelUp, step by step; otherwise
    /// every level that the XP reaches is taken at once.
    /// </summary>
    public void AddXP(int xp, bool levelUpLater)
    {
        StatsData.XP += xp;
        if (levelUpLater)
        {
            return;
        }

        while (StatsData.XP >= PlayerSlot.Get.GetTotalExperienceForLevel(StatsData.Level + 1))
        {
            LevelUp();
        }
    }

    /// <summary>
    /// One level more, and its chest from the backend.
    /// </summary>
    public void LevelUp()
    {
        StatsData.Level = StatsData.Level + 1;
        PlayFabServer.Get.LevelUp(StatsData.Level);
    }

    /// <summary>
    /// Writes level and XP; with the stats of a game, its results go to the leaderboards.
    /// </summary>
    public void Save(PlayerStats stats)
    {
        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string>
        {
            { "Level", StatsData.Level.ToString() },
            { "XP", StatsData.XP.ToString() },
        });

        if (stats != null)
        {
            PlayFabServer.Get.UpdateStatistics(new Dictionary<string, int>
            {
                { "Kills", stats.Kills },
                { "Score", stats.ScoreBeforeDeath },
                { "TimeWithCrown", (int)stats.TimeWithCrown },
            });
        }
    }

    /// <summary>
    /// Pays the gems of each daily objective completed, replaces it with a new one, and writes the
    /// dailies and the day's tries.
    /// </summary>
    public void SaveDailyData()
    {
        List<DailyObjective> dailies = GameData.Get.Dailies;
        for (int i = 0; i < dailies.Count; i++)
        {
            if (dailies[i].IsCompleted())
            {
                PlayFabServer.Get.AddCurrency("HD", dailies[i].Reward);
                dailies[i] = DailyObjective.Create(dailies[i].Difficulty);
            }
        }

        PlayFabServer.Get.UpdateUserData(new Dictionary<string, string>
        {
            { "Dailies", Serialization.ObjectToString(new Wrapper<DailyObjective> { Items = dailies.ToArray() }) },
            { "DailyTries", CurrentDailyRewardInfo.Day.ToString("s") + "|" + CurrentDailyRewardInfo.Tries },
        });
    }

    /// <summary>
    /// A player with no dailies gets one of each difficulty.
    /// </summary>
    public void EnsureDailies()
    {
        if (GameData.Get.Dailies == null || GameData.Get.Dailies.Count == 0)
        {
            GameData.Get.Dailies = new List<DailyObjective>
            {
                DailyObjective.Create(DailyDifficulty.Easy),
                DailyObjective.Create(DailyDifficulty.Medium),
                DailyObjective.Create(DailyDifficulty.Hard),
            };
        }
    }
}
