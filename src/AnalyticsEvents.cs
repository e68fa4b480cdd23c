/*
 * Collects gameplay analytics as fixed-size string rows whose columns are the Fields members,
 * queues them in memory, and posts them in batches. Each public Log method builds a row with
 * CreateEvent, writes its own columns, and appends the row to mEvents. Update calls
 * LogEventsToServer once LogPeriod seconds have passed since the last call. That method serializes
 * the queue through GetEvents, which fills the common and technical columns at that moment, then
 * clears the queue and starts HttpRequest to post the text with an MD5 hash of it. Awake must run
 * first because it sets the singleton and the row width.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#region AnalyticsEvents

public class AnalyticsEvents : MonoBehaviour
{

    #region Public members

    public enum LoginType { Guest, Facebook, Google, Kongregate };

    /// <summary>
    /// Each member's integer value is its column index in an event row, so declaration order is the
    /// column order sent to the server; inserting or reordering members shifts every column.
    /// </summary>
    public enum Fields
    {
        eventName,
        userID,
        loginID,
        eventDate,
        sessionID,
        eventID,
        userStartDate,
        userCountry,
        gameVersion,
        dataVersion,
        gameTime,
        os,
        browser,
        serverRegion,
        playerLevel,
        playerSoft,
        playerHard,
        hardPurchased,
        hardwareName,
        loginType,
        matchID,
        weapon,
        weaponLevel,
        fps,
        creator,
        damageDealt,
        damageReceived,
        score,
        kills,
        leaderboard,
        itemReceived,
        category,
        softReceived,
        hardReceived,
        softSpent,
        hardSpent,
        realMoneySpent,
        totalShots,
        totalHits,
        totalHitsPlayers,
        spentTime,
        hero
    };

    #endregion


    #region Unity methods

    private void Awake()
    {
        sInstance = this;

        // gameTime in each sent row is counted in whole seconds from this moment.
        mInitTime = Time.realtimeSinceStartup;

        // Get the count of Fields' members
        mFieldCount = Enum.GetNames(typeof(Fields)).Length;
    }

	private void Update () {
        // The events collected are sent every LogPeriod seconds.
        if (Time.realtimeSinceStartup - mLastLog > LogPeriod)
        {
            LogEventsToServer();
        }
	}

    /// <summary>
    /// Builds the ID from Unix seconds followed by two zero-padded six-digit randoms, so a
    /// timestamp of 123 with randoms 45 and 678901 gives "123000045678901".
    /// </summary>
    private string CreateEventID(string pEventName)
    {
        // Get Unix Timestamp
        DateTime tOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        int tTimestamp = (int)((DateTime.UtcNow - tOrigin).TotalSeconds);

        // Create a Random value
        int tRandom1 = UnityEngine.Random.Range(0, 1000000);
        int tRandom2 = UnityEngine.Random.Range(0, 1000000);

        return tTimestamp.ToString() + tRandom1.ToString("D6") + tRandom2.ToString("D6");
    }

    private void SetDefaultIntValues(string[] data)
    {
        // Numeric columns that an event never sets are sent as "0"; any other unset column stays
        // null, which string.Join writes as an empty value.
        foreach (Fields field in sIntFields)
        {
            data[(int)field] = "0";
        }
    }

    private void AddCommonParameters(string[] data)
    {
        // The session ID is created lazily on the first send and shared by every event until the
        // app restarts.
        if (!mInit)
        {
            mInit = true;
            mSessionID = CreateEventID("session");
        }

        PlayerData player = PlayerData.Get;
        data[(int)Fields.userID] = player.UserId;
        data[(int)Fields.loginID] = player.CustomId;
        data[(int)Fields.sessionID] = mSessionID;
        data[(int)Fields.gameVersion] = player.Version;
        data[(int)Fields.dataVersion] = player.Build;
        data[(int)Fields.gameTime] = ((int)(Time.realtimeSinceStartup - mInitTime)).ToString();
        data[(int)Fields.playerLevel] = player.StatsData.Level.ToString();
        data[(int)Fields.playerSoft] = player.Currencies.Medals.ToString();
        data[(int)Fields.playerHard] = player.Currencies.Gems.ToString();
        // Counts the ';'-separated entries of the purchased-bundle list, so "a;b;" gives 2 and an
        // empty string gives 0.
        data[(int)Fields.hardPurchased] = player.MyUserData.IAP.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length.ToString();
        // The login type is Guest for guests, otherwise Facebook when the Facebook SDK reports a
        // login, else Google; Kongregate is never chosen here.
        data[(int)Fields.loginType] = (player.IsGuest ? LoginType.Guest : Facebook.Unity.FB.IsLoggedIn ? LoginType.Facebook : LoginType.Google).ToString();
    }

    private void AddTechnicalParameters(string[] data)
    {
        data[(int)Fields.os] = Application.platform.ToString();
        data[(int)Fields.serverRegion] = PhotonNetwork.networkingPeer.CloudRegion.ToString();
        data[(int)Fields.fps] = ((int)PlayerData.Get.FPS).ToString();
    }

    /// <summary>
    /// listParams is PlayerController.GetMatchParameters, in the order of sMatchFields.
    /// </summary>
    private void AddMatchParameters(string[] data, string[] listParams)
    {
        // Copies values by position and stops at the shorter array, so extra values are dropped
        // and missing ones keep their defaults.
        for (int i = 0; i < sMatchFields.Length && i < listParams.Length; i++)
        {
            data[(int)sMatchFields[i]] = listParams[i];
        }
        AddMatch(data);
    }

    private void AddMatch(string[] data)
    {
        // Outside a room matchID stays null and is sent empty.
        if (PhotonNetwork.room != null)
        {
            data[(int)Fields.matchID] = PhotonNetwork.room.Name;
        }
        // Written as "True" or "False", and "False" when there is no Matchmaking instance.
        data[(int)Fields.creator] = (Matchmaking.Get != null && Matchmaking.Get.IsCreator).ToString();
    }
    #endregion


    #region PUBLIC METHODS

    public void LogTryConnectionEvent()
    {
        LogEvent("tryConnection");
    }

    public void LogSuccessConnectionEvent()
    {
        LogEvent("successConnection");
    }

    public void LogMatchConnectionEvent()
    {
        LogEvent("matchConnection");
    }

    public void LogMatchStartedEvent(int weapon, int weaponLevel)
    {
        string[] data = CreateEvent("matchStarted");
        data[(int)Fields.weapon] = weapon.ToString();
        data[(int)Fields.weaponLevel] = weaponLevel.ToString();
        AddMatch(data);
        LogEvent(data);
    }

    public void LogMatchJoinedEvent(bool isCreator, bool highPingRoom)
    {
        string[] data = CreateEvent("matchJoined");
        // AddMatch runs before the explicit creator value so the isCreator argument overrides what
        // AddMatch wrote.
        AddMatch(data);
        data[(int)Fields.creator] = isCreator.ToString();
        data[(int)Fields.category] = highPingRoom ? "highPing" : "lowPing";
        LogEvent(data);
    }

    public void LogMatchLeftEvent(string[] listParams, int softReceived)
    {
        LogMatchEvent("matchLeft", listParams, softReceived);
    }

    public void LogMatchEndedEvent(string[] listParams, int softReceived)
    {
        LogMatchEvent("matchEnded", listParams, softReceived);
    }

    private void LogMatchEvent(string eventName, string[] listParams, int softReceived)
    {
        string[] data = CreateEvent(eventName);
        AddMatchParameters(data, listParams);
        data[(int)Fields.softReceived] = softReceived.ToString();
        LogEvent(data);
    }

    public void LogWeaponUpgradeEvent(string transactionCategory, string itemReceived, string weapon, int level, int softSpent, int hardSpent, float realCurrencySpent, int softReceived, int hardReceived)
    {
        string[] data = CreateTransaction("weaponUpgrade", transactionCategory, itemReceived, softSpent, hardSpent, realCurrencySpent, softReceived, hardReceived);
        data[(int)Fields.weapon] = weapon;
        data[(int)Fields.weaponLevel] = level.ToString();
        LogEvent(data);
    }

    public void LogTransactionEvent(string transactionCategory, string itemReceived,
        int softSpent, int hardSpent, float realCurrencySpent, int softReceived, int hardReceived)
    {
        LogEvent(CreateTransaction("transaction", transactionCategory, itemReceived, softSpent, hardSpent, realCurrencySpent, softReceived, hardReceived));
    }

    private string[] CreateTransaction(string eventName, string transactionCategory, string itemReceived,
        int softSpent, int hardSpent, float realCurrencySpent, int softReceived, int hardReceived)
    {
        string[] data = CreateEvent(eventName);
        data[(int)Fields.category] = transactionCategory;
        data[(int)Fields.itemReceived] = itemReceived;
        data[(int)Fields.softSpent] = softSpent.ToString();
        data[(int)Fields.hardSpent] = hardSpent.ToString();
        // Invariant culture keeps the decimal point as '.', giving "4.99" whatever the device
        // locale.
        data[(int)Fields.realMoneySpent] = realCurrencySpent.ToString(System.Globalization.CultureInfo.InvariantCulture);
        data[(int)Fields.softReceived] = softReceived.ToString();
        data[(int)Fields.hardReceived] = hardReceived.ToString();
        return data;
    }

    public void LogOpenCrateEvent(string crateName, int softReceived, int hardReceived, string itemReceived)
    {
        string[] data = CreateEvent("openCrate");
        data[(int)Fields.category] = crateName;
        data[(int)Fields.softReceived] = softReceived.ToString();
        data[(int)Fields.hardReceived] = hardReceived.ToString();
        data[(int)Fields.itemReceived] = itemReceived;
        LogEvent(data);
    }

    public void LogUIEvent(string UIName, string itemReceived = "")
    {
        string[] data = CreateEvent("ui");
        data[(int)Fields.category] = UIName;
        data[(int)Fields.itemReceived] = itemReceived;
        LogEvent(data);
    }

    public void LogEvent(string eventName)
    {
        LogEvent(CreateEvent(eventName));
    }

    public void LogEvent(string[] data)
    {
        // Only queues the row; player and technical columns are added later, when the batch is
        // serialized, so they reflect state at send time rather than when the event was logged.
        mEvents.Add(data);
    }

    public void LogWeaponStat(PlayerController.WeaponStat stat)
    {
        return;
    }

    /// <summary>
    /// Posts the events collected since the last send, signed with their text.
    /// </summary>
    public void LogEventsToServer()
    {
        // The timer is reset before the early return, so an empty queue or a missing ServerUrl
        // still waits a full period before the next check.
        mLastLog = Time.realtimeSinceStartup;
        if (mEvents.Count == 0 || string.IsNullOrEmpty(ServerUrl))
        {
            return;
        }

        // The text is serialized before the queue is cleared, and events logged after this call go
        // into the next batch.
        string events = GetEvents();
        mEvents.Clear();
        WWWForm form = new WWWForm();
        form.AddField("events", events);
        // The same text is passed as the value to hash, so the hash matches the posted events
        // field.
        StartCoroutine(HttpRequest(EventUrl, events, form));
    }

    #endregion


    #region PRIVATE METHODS

    private string GetEvents()
    {
        string tResult = string.Empty;

        // Two rows with values a,b and c,d become "('a','b'),('c','d')" once the trailing comma is
        // removed; this needs a non-empty queue, which LogEventsToServer checks, because Substring
        // with length -1 would throw.
        for (int i = 0; i < mEvents.Count; i++)
        {
            AddCommonParameters(mEvents[i]);
            AddTechnicalParameters(mEvents[i]);

            tResult += "('" + string.Join("','", mEvents[i]) + "'),";
        }

        // remove the last comma
        tResult = tResult.Substring(0, tResult.Length - 1);

        return tResult;
    }

    public IEnumerator HttpRequest(string page, string textToHash, WWWForm parameters)
    {
        // Format the address
        string address = ServerUrl + page;

        // Check if its a post or a get
        if (parameters != null)
        {
            // Calculate the hash
            string hash = Utils.Md5Sum(textToHash + PrivateKey);
            // The hash is the MD5 of the events text followed by PrivateKey, and it is sent as a
            // second form field beside the events.
            parameters.AddField("hash", hash);

            WWW www = new WWW(address, parameters);
            yield return www;

            // Transport errors and any non-empty response body are both logged as warnings;
            // nothing is retried and the cleared events are not restored.
            if (www.error != null)
            {
                Debug.LogWarning(string.Format("{0}\n{1}", address, www.error));
            }
            else if (!string.IsNullOrEmpty(www.text))
            {
                Debug.LogWarning(www.text);
            }
        }
        else
        {
            // Send the request
            WWW www = new WWW(address);
            yield return www;

            if (www.error != null)
            {
                Debug.LogWarning(string.Format("{0}\n{1}", address, www.error));
            }
            else if (!string.IsNullOrEmpty(www.text))
            {
                Debug.LogWarning(www.text);
            }
        }
    }

    private string[] CreateEvent(string eventName)
    {
        // Row width comes from mFieldCount, which Awake sets, and the numeric defaults are written
        // first so the values set afterwards replace them.
        string[] tEvent = new string[mFieldCount];
        SetDefaultIntValues(tEvent);

        // Set the Name property
        tEvent[(int)Fields.eventName] = eventName;
        tEvent[(int)Fields.eventID] = CreateEventID(eventName);
        // DateTime.ToString uses the current culture, so the date format depends on the device
        // locale.
        tEvent[(int)Fields.eventDate] = DateTime.UtcNow.ToString();

        return tEvent;
    }

    #endregion


    /// <summary>
    /// Returns the instance from the most recent Awake, and null before any Awake has run.
    /// </summary>
    public static AnalyticsEvents Get
    {
        get { return sInstance; }
    }

    /// <summary>
    /// Prefix for EventUrl; while it is empty, LogEventsToServer sends nothing and the queued
    /// events stay queued.
    /// </summary>
    public string ServerUrl;

    private static string PrivateKey = "PRIVATE_KEY_PLACEHOLDER";
    private static string EventUrl = "analytics/addEvents.php";

    private bool mInit = false;

    private static float LogPeriod = 15.0f;

    /// <summary>
    /// Rows waiting for the next batch, each mFieldCount long and indexed by Fields.
    /// </summary>
    private List<string[]> mEvents = new List<string[]>();

    private float mInitTime;
    private int mFieldCount;
    private float mLastLog;

    private static AnalyticsEvents sInstance;
    private string mSessionID;

    /// <summary>
    /// Columns that CreateEvent presets to "0".
    /// </summary>
    private static readonly Fields[] sIntFields =
    {
        Fields.playerLevel, Fields.playerSoft, Fields.playerHard, Fields.hardPurchased, Fields.weaponLevel, Fields.fps,
        Fields.damageDealt, Fields.damageReceived, Fields.score, Fields.kills, Fields.leaderboard, Fields.softReceived,
        Fields.hardReceived, Fields.softSpent, Fields.hardSpent, Fields.realMoneySpent, Fields.totalShots, Fields.totalHits,
        Fields.totalHitsPlayers, Fields.spentTime,
    };

    /// <summary>
    /// The fields of PlayerController.GetMatchParameters, in its order.
    /// </summary>
    private static readonly Fields[] sMatchFields =
    {
        Fields.weapon, Fields.weaponLevel, Fields.damageDealt, Fields.damageReceived, Fields.score, Fields.kills,
        Fields.leaderboard, Fields.totalShots, Fields.totalHits, Fields.totalHitsPlayers, Fields.spentTime, Fields.hero,
    };


}

#endregion
