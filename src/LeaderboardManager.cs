/*
 * Menu screen that shows the player's own leaderboard row and a grid for the chosen statistic,
 * world-wide or friends only. Arena toggles set CurrentStat, and the world and friend toggles set
 * OnlyFriend. Each change, and each SwipeIn, calls Refresh, which shows the waiting masks, asks
 * PlayFabServer for the player's entry and has UILeaderboardGrid request the rows. The player's
 * entry comes back through PlayerLeaderboardUpdated, and the handler unsubscribes so each request
 * is answered once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;


public class LeaderboardManager : Menu
{
    [Header("Player info")]
    public TextMeshProUGUI PlayerName;
    public TextMeshProUGUI Level;
    public TextMeshProUGUI Rank;
    public Image PlayerPic;
    public TextMeshProUGUI OwnStatValue;
    public GameObject PlayerRankPVP;
    public GameObject WaitingMaskPlayer;
    [Header("Button/Toggle")]
    public GameObject Mask;
    public GameObject Panel;
    public Toggle World;
    public Toggle Friend;
    [Header("Grid")]
    public int MaxLineInGrid;
    public TextMeshProUGUI GridStatValue;
    public UILeaderboardGrid Grid;
    public GameObject HeaderGridPVP;

    private static LeaderboardManager sInstance;
    public static LeaderboardManager Get
    {
        get { return sInstance; }
    }

    public bool OnlyFriend{ get; set; }
    private LeaderBoardType mCurrentMode;
    private int mCurrentArena;

    public string CurrentStat { get; set; }

    /// <summary>
    /// Starts with the first arena toggle on, the world view and the "Kills" statistic; the header
    /// text is set to match.
    /// </summary>
    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }
        sInstance = this;
        World.isOn = true;
        UIToggleArena[] arenas = Panel.GetComponentsInChildren<UIToggleArena>();
        if (arenas != null)
        {
            arenas[0].ComponentToggle.isOn=true;
            for (int i = 1; i < arenas.Length; ++i)
            {
                
                arenas[i].ComponentToggle.isOn = false;
            }
        }
        mCurrentMode = LeaderBoardType.PVP;
        // mCurrentArena is what RefreshGrid passes to the grid; nothing here changes it
        // afterwards.
        mCurrentArena = 01;
        OnlyFriend = false;

        CurrentStat = "Kills";
        GridStatValue.text = TextManager.Get.RequestText("STAT_KILLS");
    }

    public override void SwipeIn()
    {
        base.SwipeIn();

        Refresh();
    }

    /// <summary>
    /// Toggle events also fire for the toggle turning off, so off toggles and a statistic already
    /// shown are ignored, which avoids duplicate requests.
    /// </summary>
    public void SetArena(UIToggleArena toggleArena)
    {
        if (!toggleArena.ComponentToggle.isOn)
        {
            return;
        }

        if (CurrentStat == toggleArena.StatName)
        {
            return;
        }

        CurrentStat = toggleArena.StatName;
        GridStatValue.text = TextManager.Get.RequestText(toggleArena.TextId);

        Refresh();
    }

    /// <summary>
    /// Same pattern as SetArena: only a toggle turning on that changes OnlyFriend triggers a
    /// refresh.
    /// </summary>
    public void SetLeaderboardView(Toggle toggle)
    {
        if (!toggle.isOn)
        {
            return;
        }

        if (toggle == World)
        {
            if (!OnlyFriend)
            {
                return;
            }

            OnlyFriend = false;

            Refresh();
        }
        else
        {
            if (OnlyFriend)
            {
                return;
            }

            OnlyFriend = true;

            Refresh();
        }
    }

    /// <summary>
    /// Unsubscribes first so a later refresh gets a fresh handler. Position is zero-based, so index
    /// 0 is shown as 1.
    /// </summary>
    public void OnPlayerLeaderboardReceived(UILeaderboardSlot.PlayerLeaderboardEntry data)
    {
        PlayFabServer.Get.PlayerLeaderboardUpdated -= OnPlayerLeaderboardReceived;

        // Statistics whose name contains "Time" are seconds: 125 gives 2 minutes, 5 seconds,
        // "02:05".
        if (CurrentStat.Contains("Time"))
        {
            int minutes = Mathf.FloorToInt(data.StatValue / 60F);
            int seconds = Mathf.FloorToInt(data.StatValue - minutes * 60);
            OwnStatValue.text = string.Format("{0:00}:{1:00}", minutes, seconds);
        }
        else
        {
            OwnStatValue.text = data.StatValue.ToString();
        }

        Rank.text = string.Format(TextManager.Get.RequestText("TEXT_LEADERBOARD_PLAYERPOSITION"), data.Position + 1);

        WaitingMaskPlayer.SetActive(false);
    }

    /// <summary>
    /// Mask is hidden by UILeaderboardGrid when the rows arrive, and WaitingMaskPlayer by
    /// OnPlayerLeaderboardReceived.
    /// </summary>
    private void Refresh()
    {
        WaitingMaskPlayer.SetActive(true);
        Mask.SetActive(true);

        RefreshPlayerLeaderboard();

        RefreshGrid();
    }

    private void RefreshGrid()
    {
        // Turning the header off and on makes Unity run its OnDisable and OnEnable again.
        HeaderGridPVP.SetActive(false);
        HeaderGridPVP.SetActive(true);

        Grid.SetGrid(mCurrentArena, OnlyFriend);

    }

    private void RefreshPlayerLeaderboard()
    {
            PlayerName.text = PlayerData.Get.Name;
            Level.text = string.Format(TextManager.Get.RequestText("TEXT_LEADERBOARD_PLAYERLEVEL"), PlayerData.Get.StatsData.Level.GetValue());
            PlayerPic.sprite = PlayerData.Get.ProfilePic;
            // Subscribing before the request means an answer cannot arrive before the handler is
            // in place.
            PlayFabServer.Get.PlayerLeaderboardUpdated += OnPlayerLeaderboardReceived;

           PlayFabServer.Get.GetPlayerLeaderboardPVP(CurrentStat);

    }
}
