using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

#region AnalyticsEvents

public class AnalyticsEvents : MonoBehaviour
{

    #region Public members

    public enum LoginType { Guest, Facebook, Google, Kongregate };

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

        mInitTime = Time.realtimeSinceStartup;

        // Get the count of Events's members
        mFieldCount = Enum.GetNames(typeof(Fields)).Length;
    }

	private void Update () {
	}

    private string CreateEventID(string pEventName)
    {
        // Get Unix Timestamp
        DateTime tOrigin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        int tTimestamp = (int)((DateTime.UtcNow - tOrigin).TotalSeconds);

        // Create a Random value
        int tRandom1 = UnityEngine.Random.Range(0, 1000000);
        int tRandom2 = UnityEngine.Random.Range(0, 1000000);

        String tID = tTimestamp.ToString() + tRandom1.ToString("D6") + tRandom2.ToString("D6");

        return tID;
    }

    private void SetDefaultIntValues(string[] data)
    {
    }

    private void AddCommonParameters(string[] data)
    {
    }

    private void AddTechnicalParameters(string[] data)
    {
    }

    private void AddMatchParameters(string[] data, string[] listParams)
    {
    }
    #endregion


    #region PUBLIC METHODS

    public void LogTryConnectionEvent()
    {
    }

    public void LogSuccessConnectionEvent()
    {
    }

    public void LogMatchConnectionEvent()
    {
    }

    public void LogMatchStartedEvent(int weapon, int weaponLevel)
    {
    }

    public void LogMatchJoinedEvent(bool isCreator, bool highPingRoom)
    {
    }

    public void LogMatchLeftEvent(string[] listParams, int softReceived)
    {
    }

    public void LogMatchEndedEvent(string[] listParams, int softReceived)
    {
    }

    public void LogWeaponUpgradeEvent(string transactionCategory, string itemReceived, string weapon, int level, int softSpent, int hardSpent, float realCurrencySpent, int softReceived, int hardReceived)
    {
    }

    public void LogTransactionEvent(string transactionCategory, string itemReceived,
        int softSpent, int hardSpent, float realCurrencySpent, int softReceived, int hardReceived)
    {
    }

    public void LogOpenCrateEvent(string crateName, int softReceived, int hardReceived, string itemReceived)
    {
    }

    public void LogUIEvent(string UIName, string itemReceived = "")
    {
    }

    public void LogEvent(string eventName)
    {
    }

    public void LogEvent(string[] data)
    {
    }

    public void LogWeaponStat(PlayerController.WeaponStat stat)
    {
        return;
    }

    public void LogEventsToServer()
    {
    }

    #endregion


    #region PRIVATE METHODS

    private string GetEvents()
    {
        string tResult = string.Empty;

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

    public IEnumerator HttpRequest(string page, string strToEncrypt, WWWForm parameters)
    {
        // Format the address
        string address = ServerUrl + page;

        // Check if its a post or a get
        if (parameters != null)
        {
            // Calculate the hash
            string hash = Utils.Md5Sum(strToEncrypt + PrivateKey);
            parameters.AddField("hash", hash);

            WWW www = new WWW(address, parameters);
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
        string[] tEvent = new string[mFieldCount];
        SetDefaultIntValues(tEvent);

        // Set the Name property
        tEvent[(int)Fields.eventName] = eventName;
        tEvent[(int)Fields.eventID] = CreateEventID(eventName);
        tEvent[(int)Fields.eventDate] = DateTime.UtcNow.ToString();

        return tEvent;
    }

    #endregion


    public static AnalyticsEvents Get
    {
        get { return sInstance; }
    }

    public string ServerUrl;

    private static string PrivateKey = "PRIVATE_KEY_PLACEHOLDER";
    private static string EventUrl = "analytics/addEvents.php";

    private bool mInit = false;

    private static float LogPeriod = 15.0f;

    private List<string[]> mEvents = new List<string[]>();

    private float mInitTime;
    private int mFieldCount;
    private float mLastLog;

    private static AnalyticsEvents sInstance;


}

#endregion
