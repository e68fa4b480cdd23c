/*
 * Holds the title's settings for the rest of the game, reached through the lazily created instance
 * from Get. Every field starts at a default, and Load overwrites only the fields whose keys the
 * backend sent. JSON entries are read with JsonUtility, the two config arrays through Wrapper, and
 * the player counts with int.Parse. Load sets TitleDataLoaded before raising DataLoaded, so code
 * that subscribes late can check the flag instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The title's settings, from the backend's title data. DataLoaded is raised once they are read.
/// </summary>
public class TitleData
{
    [Serializable]
    public class PromoInfo
    {
        public float ChestItemsMultiplier = 1;
        public float ChestMedalsMultiplier = 1;
        public string Expiration;
        public string LittleBundleName;
        public int LittleBundleQuantity;
        public string LittleBundleTitle;

        public DateTime ExpirationDate
        {
            get
            {
                DateTime date;
                // A null or unparsable Expiration gives DateTime.MinValue, a date earlier than any
                // real expiration.
                return DateTime.TryParse(Expiration, out date) ? date : DateTime.MinValue;
            }
        }
    }

    [Serializable]
    public class ScoreXPInfo
    {
        public int LeaderScore;
        public float XPByKill;
        public float XPBySecond;
    }

    /// <summary>
    /// JsonUtility cannot read a bare top-level array, so ChestConfigs and BigBundleConfigs are
    /// expected as an object such as {"Items":[...]}.
    /// </summary>
    [Serializable]
    class Wrapper<T>
    {
        public T[] Items;
    }

    private static TitleData sInstance;
    public static TitleData Get
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new TitleData();
            }
            return sInstance;
        }
    }

    public event Action DataLoaded;

    public bool TitleDataLoaded { get; private set; }

    public EconomyInfo Economy = new EconomyInfo();
    public ChestConfig[] ChestConfigs = new ChestConfig[0];
    public BigBundleConfig[] BigBundleConfigs = new BigBundleConfig[0];
    public PromoInfo Promo = new PromoInfo();
    public ScoreXPInfo ScoreXP = new ScoreXPInfo();
    public int MaxRoomPlayers = 8;
    public int MaxMatchmakingPlayers = 4;
    /// <summary>
    /// The achievements, one "id;title;goal1;goal2;goal3;gems1;gems2;gems3;xp1;xp2;xp3;order" a row.
    /// </summary>
    public string[] Achievements = new string[0];

    /// <summary>
    /// Reads the title data that the backend sent, then raises DataLoaded.
    /// </summary>
    public void Load(Dictionary<string, string> data)
    {
        string value;
        // A key missing from data leaves that field as it was, so the defaults above stand until
        // the backend sends a value.
        if (data.TryGetValue("Economy", out value))
            Economy = JsonUtility.FromJson<EconomyInfo>(value);
        if (data.TryGetValue("ChestConfigs", out value))
            ChestConfigs = JsonUtility.FromJson<Wrapper<ChestConfig>>(value).Items;
        if (data.TryGetValue("BigBundleConfigs", out value))
            BigBundleConfigs = JsonUtility.FromJson<Wrapper<BigBundleConfig>>(value).Items;
        if (data.TryGetValue("Promo", out value))
            Promo = JsonUtility.FromJson<PromoInfo>(value);
        if (data.TryGetValue("ScoreXP", out value))
            ScoreXP = JsonUtility.FromJson<ScoreXPInfo>(value);
        if (data.TryGetValue("MaxRoomPlayers", out value))
            MaxRoomPlayers = int.Parse(value);
        if (data.TryGetValue("MaxMatchmakingPlayers", out value))
            MaxMatchmakingPlayers = int.Parse(value);
        if (data.TryGetValue("Achievements", out value))
            Achievements = value.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        // The flag is set before the event so that handlers, and any code that runs later, see the
        // data as loaded.
        TitleDataLoaded = true;
        if (DataLoaded != null)
        {
            DataLoaded();
        }
    }
}
