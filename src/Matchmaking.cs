/*
 * Connects to Photon, finds or creates a room matching the player's MMR tier, map, mode, ping
 * class and camera setting, and spawns the lobby player once inside. ConnectToMaster starts or
 * resumes a connection, which ends in OnJoinedLobby; that callback runs LaunchMatchMaking and
 * SearchRoom. Failed random or named joins fall back to CreateRoom, and OnJoinedRoom leads to
 * CreateLobbyPlayer. In offline mode, OnConnectedToMaster creates the room directly. mRoomName,
 * mCreatePlayer and mFindAnotherRoom carry the request across these asynchronous callbacks, and
 * UpdateRoom opens or closes the room as players come and go.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Matchmaking : Photon.MonoBehaviour
{
    /// <summary>
    /// A round-trip time above this many milliseconds marks a search as high ping, so such clients
    /// are matched with each other.
    /// </summary>
    public static int PING_LIMIT = 300;
    /// <summary>
    /// FindAnotherRoom and UpdateRoomProperties subtract this from CurrentMMR and clamp at 0. Tiers
    /// run from 0 to 2, so a single step always reaches 0.
    /// </summary>
    public static int MMR_WIDTH = 10;

    public GameObject RegionsPopup;

    public PhotonLogLevel LogLevel;
    public float WaitingTime = 3;

    public int CurrentMMR { get; private set; }
    public int Team { get; set; }

    private static Matchmaking sInstance;
    public static Matchmaking Get { get { return sInstance; } }

    public delegate void EventHandler();
    public event EventHandler ConnectToPhoton;
    public event EventHandler DisconnectedFromPhoton;
    public event EventHandler JoinedPhotonRoom;

    /// <summary>
    /// True only when the player count equals MaxRoomPlayers exactly; false outside a room.
    /// </summary>
    public bool IsFull { get { return PhotonNetwork.room != null && PhotonNetwork.room.PlayerCount == TitleData.Get.MaxRoomPlayers; } }
    public bool IsCreator { get; private set; }
    public bool InHighPingRoom { get; private set; }

    public bool JoinedRoom { get; private set; }

    /// <summary>
    /// Set by FindAnotherRoom so that the next OnJoinedLobby searches with the lowered tier instead
    /// of recomputing it from level.
    /// </summary>
    private bool mFindAnotherRoom;
    /// <summary>
    /// Holds the room to join, or the current room. Disconnect clears it, and CreateRoom and
    /// CreateLobbyPlayer replace it.
    /// </summary>
    private string mRoomName;
    private bool mCreatePlayer;
    /// <summary>
    /// Becomes true at the first lobby join; after that, ConnectToMaster uses Reconnect when no
    /// region is given.
    /// </summary>
    private bool mConnectedOnce;
    
    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(this);
            return;
        }

        sInstance = this;

        // A region chosen at an earlier start is kept: the popup asks once.
        if (PlayerPrefs.GetInt("RegionSet") == 1)
            RegionsPopup.SetActive(false);

        PhotonNetwork.logLevel = LogLevel;
        // With autoJoinLobby, each connection ends in OnJoinedLobby, which starts the search.
        PhotonNetwork.autoJoinLobby = true;
        PhotonNetwork.UseRpcMonoBehaviourCache = true;

        // Photon callbacks such as OnJoinedLobby are sent only to the objects in
        // SendMonoMessageTargets, which here is just this GameObject.
        HashSet<GameObject> lSendMonoMessageTargets = new HashSet<GameObject>();
        lSendMonoMessageTargets.Add(gameObject);
        PhotonNetwork.SendMonoMessageTargets = lSendMonoMessageTargets;
    }
    
    void Update()
    {
        // When Cheats is present, pressing L logs the room's name, open and visible flags, size
        // and custom properties.
        if (Cheats.Get != null && Input.GetKeyDown(KeyCode.L) && PhotonNetwork.room != null)
        {
            string lFull = string.Empty;

            foreach (DictionaryEntry lProperty in PhotonNetwork.room.CustomProperties)
                lFull += (" " + lProperty.Key + ":" + lProperty.Value);

            Debug.LogWarning(PhotonNetwork.room.Name + " " + PhotonNetwork.room.IsOpen + " " + PhotonNetwork.room.IsVisible + " " + PhotonNetwork.room.MaxPlayers + lFull);
        }

        // Checked every frame, so ShowReconnect is called on each frame while there is no
        // connection.
        if (Application.internetReachability == NetworkReachability.NotReachable)
            NotificationManager.Get.ShowReconnect();
    }

    /// <summary>
    /// Takes the map's scene index, an optional room to join, whether to spawn the game player, and
    /// a region. An empty roomName leaves any earlier mRoomName in place.
    /// </summary>
    public void ConnectToMaster(int sceneIndex = 0, string roomName = "", bool createPlayer = true, CloudRegionCode region = CloudRegionCode.none)
    {
        if (Cheats.Get != null)
            Debug.LogWarning("Connect " +  sceneIndex + " " + roomName + " " + createPlayer + " " + region);

        if (sceneIndex != DorvovioSceneManager.Get.SceneIndex)
        {
            MenuManager.Get.MapDropdown.value = sceneIndex;
            StartCoroutine(MenuManager.Get.ChangeMap(false));
        }

        mCreatePlayer = createPlayer;

        if (!string.IsNullOrEmpty(roomName))
        {
            JoinedRoom = true;
            mRoomName = roomName;
        }
        else
        {
            JoinedRoom = false;
        }

        IsCreator = false;

        if (!PhotonNetwork.connected)
        {
            if (ConnectToPhoton != null)
                ConnectToPhoton();

            // The version string joins the title ID, the build and "m"; Photon only matches
            // clients that use the same version, so different builds never meet.
            string lVersionName = PlayFabServer.Get.TitleId + PlayerData.Get.Build;

            lVersionName += "m";

            // A given region forces a fresh regional connection. Otherwise, a client that has
            // reached a lobby before reconnects, and a first start uses the project settings.
            if (region != CloudRegionCode.none)
                PhotonNetwork.ConnectToRegion(region, lVersionName);
            else if (mConnectedOnce)
                PhotonNetwork.Reconnect();
            else
                PhotonNetwork.ConnectUsingSettings(lVersionName);
        }
        //already connected
        else if (!PhotonNetwork.inRoom)
            LaunchMatchMaking();
        else if (LobbyRoom.Get.MyPlayer == null)
        {
            // When already connected, the first missing step is taken: a room, lobby player, then
            // game player, then joining the named room.
            mCreatePlayer = true;
            CreateLobbyPlayer();
        }
        else if (Game.Get.MyPlayer == null)
            StartCoroutine(Game.Get.SpawnPlayerPVP());
        else if (!string.IsNullOrEmpty(mRoomName))
        {
            AnalyticsEvents.Get.LogMatchConnectionEvent();
            PhotonNetwork.JoinRoom(mRoomName);
        }
    }

    /// <summary>
    /// The int is cast to CloudRegionCode and stored as the preferred region. Before the tutorial
    /// is done, offline mode is used, so ConnectToMaster leads to OnConnectedToMaster and a closed
    /// local room.
    /// </summary>
    public void ChooseRegion(int region)
    {
        PlayerPrefs.SetInt("RegionSet", 1);

        PhotonHandler.BestRegionCodeInPreferences = (CloudRegionCode)region;

        if (PhotonNetwork.connected)
            Disconnect();

        if (!PlayerData.Get.MyCookieData.TutorialCompleted)
        {
            PhotonNetwork.offlineMode = true;
            ConnectToMaster();
        }

        RegionsPopup.SetActive(false);
    }

    /// <summary>
    /// Marks the room as started so UpdateRoom will not reopen it when players leave. It also
    /// writes "info" as the local name plus a UTC timestamp. A current room is required.
    /// </summary>
    public void CloseRoom()
    {
        if (!PhotonNetwork.offlineMode)
        {
            PhotonNetwork.room.IsOpen = false;

            ExitGames.Client.Photon.Hashtable lRoomProperties = new ExitGames.Client.Photon.Hashtable
            {
                { "started", true },
                { "info", PlayerData.Get.Name + DateTime.UtcNow.ToString("s") }
            };

            PhotonNetwork.room.SetCustomProperties(lRoomProperties);
        }
    }

    /// <summary>
    /// The hash is the MD5 of room name, region, map, mode and DataAccess.PrivateKey, joined in
    /// that order, so changing any value or the order changes it. The team is added only in team
    /// mode, and only for team numbers up to 2.
    /// </summary>
    public string GetRoomLink()
    {
        string lRegion = PhotonNetwork.networkingPeer.CloudRegion.ToString();
        string lMap = DorvovioSceneManager.Get.SceneIndex.ToString();
        string lMode = MenuManager.Get.ModeDropdown.value.ToString();
        string lHash = DataAccess.Md5Sum(mRoomName + lRegion + lMap + lMode + DataAccess.PrivateKey);

        string lUrl = "https://game.example";

        string lLink = lUrl + "?room=" + mRoomName
            + "&region=" + lRegion
            + "&map=" + lMap
            + "&mode=" + lMode
            + "&hash=" + lHash;

        if (MenuManager.Get.TeamMode && LobbyRoom.Get.MyPlayer.Team <= 2)
            lLink += ("&team=" + LobbyRoom.Get.MyPlayer.Team);

        return lLink;
    }

    /// <summary>
    /// Leaves the room before disconnecting and clears mRoomName so the next ConnectToMaster will
    /// not rejoin it. DisconnectedFromPhoton is raised even when no connection existed.
    /// </summary>
    public void Disconnect()
    {
        mRoomName = string.Empty;

        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            PhotonNetwork.LeaveRoom();

        if (PhotonNetwork.connected)
            PhotonNetwork.Disconnect();

        if (!PlayerData.Get.IsGuest)
            PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.Online);

        if (DisconnectedFromPhoton != null)
            DisconnectedFromPhoton();
    }

    /// <summary>
    /// Sets the tier from level: below 3 gives 0, 3 to 6 gives 1, and 7 or above gives 2. For
    /// example, level 5 gives tier 1.
    /// </summary>
    private void LaunchMatchMaking()
    {
        if (PlayerData.Get.StatsData.Level < 3)
            CurrentMMR = 0;
        else if (PlayerData.Get.StatsData.Level < 7)
            CurrentMMR = 1;
        else
            CurrentMMR = 2;

        SearchRoom();
    }

    /// <summary>
    /// When not connected, it calls ConnectToMaster with the current scene and room, and the
    /// resulting lobby join comes back here through LaunchMatchMaking.
    /// </summary>
    private void SearchRoom()
    {
        InHighPingRoom = false;

        if (PhotonNetwork.connected)
        {
            AnalyticsEvents.Get.LogMatchConnectionEvent();

            // Tutorial players always get a new closed room of their own and never join others.
            if (!PlayerData.Get.MyCookieData.TutorialCompleted)
            {
                MenuManager.Get.EnableWaitingPanel(false);
                CreateRoom();
            }

            else if (!string.IsNullOrEmpty(mRoomName))
                PhotonNetwork.JoinRoom(mRoomName);
            else
            {
                if (Cheats.Get != null)
                    Debug.LogWarning("join random room with mmr " + CurrentMMR + " and map " + DorvovioSceneManager.Get.SceneIndex + " and mode " + MenuManager.Get.ModeDropdown.value);

                // CreateRoom recomputes this flag from the same RoundTripTime if the join fails,
                // so a high-ping client creates a high-ping room.
                InHighPingRoom = PhotonNetwork.networkingPeer.RoundTripTime > PING_LIMIT;

                // All five properties and the room size must match exactly. When nothing matches,
                // OnPhotonRandomJoinFailed creates a room with the same values. Photon filters
                // only on keys listed in CustomRoomPropertiesForLobby.
                PhotonNetwork.JoinRandomRoom(new ExitGames.Client.Photon.Hashtable()
                {
                    { "mmr", CurrentMMR },
                    { "map", DorvovioSceneManager.Get.SceneIndex },
                    { "mode", MenuManager.Get.ModeDropdown.value },
                    { "highping", InHighPingRoom },
                    { "alternativecamera", PlayerData.Get.AlternativeCameraAndSpeed },
                }, (byte)TitleData.Get.MaxRoomPlayers);
            }
        }
        else
            ConnectToMaster(DorvovioSceneManager.Get.SceneIndex, mRoomName);
    }

    /// <summary>
    /// Lowers the tier and leaves the room, and the flag makes the following OnJoinedLobby call
    /// SearchRoom with the new tier. Tier 2 gives 2 - 10 = -8, which is clamped to 0. At tier 0
    /// nothing happens.
    /// </summary>
    private void FindAnotherRoom()
    {
        if (CurrentMMR == 0)
            return;

        PhotonNetwork.LeaveRoom();
        mFindAnotherRoom = true;

        CurrentMMR -= MMR_WIDTH;

        if (CurrentMMR < 0)
            CurrentMMR = 0;
    }

    private void CreateRoom()
    {
        IsCreator = true;

        RoomOptions lRoomOptions = new RoomOptions();

        //Creation d'un nom de room unique
        string lRandomDigits = string.Empty;

        // The name is ten digits from 0 to 9 followed by the UTC time in sortable format; Range(0,
        // 10) with ints never returns 10.
        for (int i = 0; i < 10; i++)
        {
            lRandomDigits += Mathf.Ceil(UnityEngine.Random.Range(0, 10)).ToString();
        }

        mRoomName = lRandomDigits + DateTime.UtcNow.ToString("s");

        InHighPingRoom = PhotonNetwork.networkingPeer.RoundTripTime > PING_LIMIT;

        //On set les properties des rooms
        lRoomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable();
        // These five values match the keys SearchRoom filters on, so later random joins with the
        // same settings find this room.
        lRoomOptions.CustomRoomProperties["mmr"] = CurrentMMR;
        lRoomOptions.CustomRoomProperties["map"] = DorvovioSceneManager.Get.SceneIndex;
        lRoomOptions.CustomRoomProperties["mode"] = MenuManager.Get.ModeDropdown.value;
        lRoomOptions.CustomRoomProperties["highping"] = InHighPingRoom;
        lRoomOptions.CustomRoomProperties["alternativecamera"] = PlayerData.Get.AlternativeCameraAndSpeed;

        // Only the keys listed here are shown to the lobby and can be used as JoinRandomRoom
        // filters.
        lRoomOptions.CustomRoomPropertiesForLobby = new string[] { "mmr", "map", "mode", "highping", "alternativecamera" };
        lRoomOptions.MaxPlayers = (byte)TitleData.Get.MaxRoomPlayers;

        // Tutorial rooms stay closed so no one else can join.
        if (!PlayerData.Get.MyCookieData.TutorialCompleted)
            lRoomOptions.IsOpen = false;

        PhotonNetwork.CreateRoom(mRoomName, lRoomOptions, null);

        if (Cheats.Get != null)
            Debug.LogWarning("create room with mmr " + CurrentMMR + " and map " + DorvovioSceneManager.Get.SceneIndex + " and mode " + MenuManager.Get.ModeDropdown.value);
    }

    /// <summary>
    /// Lowers the current room's tier and publishes it together with a fresh "info" value, so
    /// searches at the lower tier can match. At tier 0 nothing is sent.
    /// </summary>
    private void UpdateRoomProperties()
    {
        if (CurrentMMR == 0)
            return;

        CurrentMMR -= MMR_WIDTH;

        if (CurrentMMR < 0)
            CurrentMMR = 0;

        //On set les properties des rooms
        ExitGames.Client.Photon.Hashtable lRoomProperties = new ExitGames.Client.Photon.Hashtable
        {
            { "mmr", CurrentMMR },
            { "info", PlayerData.Get.Name + DateTime.UtcNow.ToString("s") }
        };

        PhotonNetwork.room.SetCustomProperties(lRoomProperties);
    }

    /// <summary>
    /// Only the master client changes IsOpen: the room closes at MaxRoomPlayers and reopens when
    /// the count drops below it, unless CloseRoom marked it started.
    /// </summary>
    private void UpdateRoom()
    {
        Room lRoom = PhotonNetwork.room;
        int lPlayerCount = lRoom.PlayerCount;

        if (lPlayerCount >= TitleData.Get.MaxRoomPlayers)
        {
            if (PhotonNetwork.isMasterClient)
                lRoom.IsOpen = false;
        }
        else if (PhotonNetwork.isMasterClient && !lRoom.CustomProperties.ContainsKey("started"))
            lRoom.IsOpen = true;
    }

    /// <summary>
    /// Yields one frame and then ends.
    /// </summary>
    public IEnumerator LoadRegions()
    {
        yield return null;
    }

    /// <summary>
    /// Returns display names for the listed regions; none gives "none" and any other code gives
    /// "unknown".
    /// </summary>
    public string GetRegionName(CloudRegionCode regionCode)
    {
        switch (regionCode)
        {
            case CloudRegionCode.asia:
                return "Singapore";//"asia";
            case CloudRegionCode.au:
                return "Melbourne";//"au";
            case CloudRegionCode.cae:
                return "Montreal";//"cae";
            case CloudRegionCode.eu:
                return "Amsterdam";//"eu";
            case CloudRegionCode.@in:
                return "Chennai";//"in";
            case CloudRegionCode.jp:
                return "Tokyo";//"jp";
            case CloudRegionCode.kr:
                return "Seoul";//"kr";
            case CloudRegionCode.sa:
                return "Sao Paulo";//"sa";
            case CloudRegionCode.us:
                return "US East";//"us";
            case CloudRegionCode.usw:
                return "US West";//"usw";
            case CloudRegionCode.none:
                return "none";
            default:
                return "unknown";
        }
    }

    /// <summary>
    /// Only offline mode acts here; online, the lobby join drives the search.
    /// </summary>
    public virtual void OnConnectedToMaster()
    {
        if (PhotonNetwork.offlineMode)
            CreateRoom();
    }

    /// <summary>
    /// After FindAnotherRoom, the lowered tier is kept; otherwise LaunchMatchMaking recomputes the
    /// tier from level.
    /// </summary>
    public virtual void OnJoinedLobby()
    {
        if (!mConnectedOnce)
            mConnectedOnce = true;

        if (mFindAnotherRoom)
        {
            mFindAnotherRoom = false;
            SearchRoom();
        }
        else
            LaunchMatchMaking();
    }

    /// <summary>
    /// Leaving a room during a game shows the reconnect prompt; in other menus nothing happens.
    /// </summary>
    public virtual void OnLeftRoom()
    {
        if (MenuManager.Get.CurrentMenu == MenuManager.MenuType.Game)
                UIGameCamera.Get.Reconnect.SetActive(true);
    }

    /// <summary>
    /// A failed random join ends in a new room created by this client, with IsCreator set.
    /// </summary>
    public virtual void OnPhotonRandomJoinFailed()
    {
        CreateRoom();
    }

    /// <summary>
    /// A failed named join also creates a new room, under a new random name.
    /// </summary>
    public virtual void OnPhotonJoinRoomFailed()
    {
        CreateRoom();
    }

    /// <summary>
    /// Connection failures are not handled here.
    /// </summary>
    public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
    }

    /// <summary>
    /// IsCreator tells the analytics event whether this client made the room.
    /// </summary>
    public virtual void OnJoinedRoom()
    {
        CreateLobbyPlayer();
        AnalyticsEvents.Get.LogMatchJoinedEvent(IsCreator, InHighPingRoom);
    }

    /// <summary>
    /// ConnectToMaster also calls this when the client is already in a room but has no lobby
    /// player.
    /// </summary>
    public void CreateLobbyPlayer()
    {
        MenuManager.Get.GoToMenu(MenuManager.MenuType.Game);
        mRoomName = PhotonNetwork.room.Name;

        if (Cheats.Get != null)
            Debug.LogWarning("Joined Room " + mRoomName);

        if (JoinedPhotonRoom != null)
            JoinedPhotonRoom();

        if (SocialManager.Get.Leader)
            SocialManager.Get.JoinMatchmaking(PhotonNetwork.room.Name);

        // Falls back to the account name when no nickname is set. The nickname is then passed,
        // together with user ID, custom ID, name, level, guest flag, a false value and image URL,
        // as the LobbyPlayer's instantiation data in that order.
        if (string.IsNullOrEmpty(PlayerData.Get.NickName))
            PlayerData.Get.NickName = PlayerData.Get.Name;

        //Instancie le joueur
        PhotonNetwork.Instantiate("LobbyPlayer", Vector3.zero, Quaternion.identity, 0, 
            new object[] { PlayerData.Get.UserId, PlayerData.Get.CustomId, PlayerData.Get.Name, PlayerData.Get.StatsData.Level.GetValue(), PlayerData.Get.IsGuest, false, PlayerData.Get.NickName, PlayerData.Get.MyUserData.ImageURL });

        // Offline rooms skip the open and close bookkeeping.
        if (!PhotonNetwork.offlineMode)
            UpdateRoom();

        // With mCreatePlayer false, only the lobby player is created and no game player spawns.
        if (!mCreatePlayer)
            return;

        StartCoroutine(Game.Get.SpawnPlayerPVP());
    }

    /// <summary>
    /// Each arrival or departure rechecks the count to close a full room or reopen one that has
    /// space.
    /// </summary>
    public virtual void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        UpdateRoom();
    }

    public virtual void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
    {
        UpdateRoom();
    }
}
