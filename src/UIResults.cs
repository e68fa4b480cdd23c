/*
 * Shows the results screen after the player's life ends. On SwipeIn it picks which video offer to
 * show, may submit a daily score, and awards XP from kills and time alive. It then chains
 * coroutines: UpdateUIResults counts up the time, crown time, kills and score, then starts
 * UpdateXP, which fills the experience bar and pauses on each level crossed through LevelUp.
 * EndAnimation and ShowLevelUp play any remaining levels, save the stats and set Ready. The first
 * button or pad press only sets mSkipAnim and records which button it was, and that recorded
 * choice runs once Ready becomes true.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using UnityEngine.SceneManagement;

public class UIResults : Menu
{
    public TextMeshProUGUI KilledBy;
	public TextMeshProUGUI Kills;
	public TextMeshProUGUI Score;
	public TextMeshProUGUI TimeAlive;
    public TextMeshProUGUI LeaderboardTime;
    public TextMeshProUGUI ExperienceGain;
	public TextMeshProUGUI ExperienceCount;
	public TextMeshProUGUI CurrentLevel;
	public TextMeshProUGUI NextLevel;
	public Image ExperienceBarFill;
    public Image NextChest;

    public float DebugXP = 0f;

    public UITryVideo TryWeapon;
    public UIBigBundleShop BigBundle;
    public UIResultAd WatchAd;

    public GameObject ResultBundle;

    public bool Ready { get; private set; }

    /// <summary>
    /// XP awarded for this life. mStartXP is the total before the award and mCurrentXP the animated
    /// total, and both count from zero rather than from the start of the current level.
    /// </summary>
    private float mXPWon;
    private float mStartXP;
    private float mCurrentXP;

    /// <summary>
    /// Set by the first button press or by EndAnimation. Both animation loops poll it each frame to
    /// jump to their final state, and once it is set a press acts only if Ready is true.
    /// </summary>
    private bool mSkipAnim;

    private bool mIsStatsReady;
    private PlayerStats mStats;

    /// <summary>
    /// mNextLevelXP is the XP that one level needs, and the two totals are cumulative XP at the
    /// start of the current and the next level. Progress within the level is the total minus
    /// mTotalXpToCurrentLevel: with totals of 300 and 450, a level need of 150 and 360 XP, the bar
    /// reads 60/150 with fill 0.4.
    /// </summary>
    private float mNextLevelXP;
    private float mTotalXpToCurrentLevel;
    private float mTotalXpToNextLevel;

    private int mDeaths;

    /// <summary>
    /// Records which button was pressed while the animation ran. Once Ready is set, ShowLevelUp
    /// replays the first one in the order menu, respawn, video, Facebook, Google.
    /// </summary>
    private bool mClickedRespawn;
    private bool mClickedMenu;
    private bool mClickedVideo;
    private bool mClickedFacebook;
    private bool mClickedGoogle;

    public override void SwipeIn()
    {
        base.SwipeIn();

        // The menu bars stay hidden until GoToMenu turns them back on.
        MenuManager.Get.MenuBars.enabled = false;

        // Presses queued on the previous results screen are cleared so none of them replays here.
        mClickedRespawn = false;
        mClickedMenu = false;
        mClickedVideo = false;
        mClickedFacebook = false;
        mClickedGoogle = false;

        // Every offer starts hidden. Then at most one of WatchAd or TryWeapon is shown, together
        // with ResultBundle.
        ResultBundle.SetActive(false);
        TryWeapon.gameObject.SetActive(false);
        BigBundle.gameObject.SetActive(false);
        WatchAd.gameObject.SetActive(false);
        mDeaths++;

        int deaths = TitleData.Get.Economy.DeathsBeforeTryWeapon;
        System.TimeSpan minutes = new System.TimeSpan(0, TitleData.Get.Economy.GemVideoMinutes, 0);
        // The ad offer wins when at least GemVideoMinutes have passed since LastVideo, in UTC. The
        // weapon trial is checked only when that cooldown has not passed, using its own
        // WeaponVideoMinutes cooldown.
        bool fullVideo = System.DateTime.UtcNow - PlayerData.Get.MyUserData.LastVideo >= minutes;
        if (fullVideo)
        {
            ResultBundle.SetActive(true);
            WatchAd.gameObject.SetActive(true);
        }
        else
        {
            minutes = new System.TimeSpan(0, TitleData.Get.Economy.WeaponVideoMinutes, 0);
            bool weaponVideo = System.DateTime.UtcNow - PlayerData.Get.MyUserData.LastTryWeapon >= minutes;
            
            if (weaponVideo)
            {
                Debug.LogWarning("ResultBundle.SetActive(true)");
                ResultBundle.SetActive(true);
                TryWeapon.gameObject.SetActive(true);
                TryWeapon.Init();
            }
        }

        UpdateNextChest();

        // Both flags go back to false, so the first press on this screen only skips the count-up
        // again.
        Ready = false;
        mSkipAnim = false;

        Sound.Get.Play(SoundNames.UI_POPUP);

        KilledBy.text = string.Empty;

        LobbyPlayer player = PlayerData.Get.MyPlayer;
        if(player != null)
        {
            // The XP award below uses this value, which is read before UpdateUIResults stamps
            // DeathTime anew.
            float timeAlive = Mathf.Max(0, player.Stats.DeathTime - player.Stats.StartTime);

            mStats = player.Stats;

            // The daily score is sent only for a positive score and only while fewer than three
            // tries are counted, and each send uses up one try.
            if(PlayerData.Get.CurrentDailyRewardInfo.Tries < 3 && mStats.ScoreBeforeDeath > 0)
            {
                string skin = SkinsManager.Get.Skins[PlayerData.Get.MyUserData.Skin].Name;
                string weapon = WeaponsManager.Get.Weapons[PlayerData.Get.MyUserData.PrimaryWeapon].name;

                PlayFabServer.Get.UpdateDailyScore(skin, weapon, mStats.ScoreBeforeDeath.GetValue());
                PlayerData.Get.CurrentDailyRewardInfo.Tries++;
            }

            if (!string.IsNullOrEmpty(player.Stats.Killer))
            {
                KilledBy.text = string.Format(TextManager.Get.RequestText("TEXT_KILLEDBY"), player.Stats.Killer);
            }

            // The level bounds are read before AddXP, so the bar starts from the level held before
            // the award. UpdateXP then crosses any levels the award reaches.
            mNextLevelXP = PlayerSlot.Get.GetExperienceForLevel(PlayerData.Get.StatsData.Level + 1);
            mTotalXpToCurrentLevel = PlayerSlot.Get.GetTotalExperienceForLevel(PlayerData.Get.StatsData.Level);
            mTotalXpToNextLevel = mTotalXpToCurrentLevel + mNextLevelXP;

            mStartXP = PlayerData.Get.StatsData.XP;
            mCurrentXP = mStartXP;

            mXPWon = GetTotalXPByScore(player, timeAlive);

            // The award is added to PlayerData at once, truncated to int, while the bar animates
            // from mStartXP toward mStartXP plus the float mXPWon.
            PlayerData.Get.AddXP((int)mXPWon, true);
            PlayerSlot.Get.UpdateVisualLevel();

            ExperienceGain.text = "+" + mXPWon + "xp";
            ExperienceCount.text = (mStartXP - mTotalXpToCurrentLevel) + "/" + mNextLevelXP;

            ExperienceBarFill.fillAmount = (mStartXP - mTotalXpToCurrentLevel) / mNextLevelXP;

          
            // Zeroes the counters, so last life's figures do not show during UpdateUIResults'
            // one-second wait.
            SetStartUIResults();

            StartCoroutine(UpdateUIResults(player));

            // The pad handlers stay subscribed until a press lands while Ready. The first press
            // only skips the animation. Those of an earlier death left another way are taken off
            // first, so one press acts once.
            PadInputUnity.Get.ButtonBotPressed -= OnPadClickRespawn;
            PadInputUnity.Get.ButtonRightPressed -= OnPadClickMenu;
            PadInputUnity.Get.ButtonBotPressed += OnPadClickRespawn;
            PadInputUnity.Get.ButtonRightPressed += OnPadClickMenu;
        }

       
    }

    /// <summary>
    /// The first press only skips the animation and queues a respawn. After that a press respawns
    /// only once Ready is true, and presses in between do nothing.
    /// </summary>
    public void OnClickRespawn()
    {
        if(!mSkipAnim)
		{
            Sound.Get.Play(SoundNames.UI_MOVE);

            mSkipAnim = true;
            mClickedRespawn = true;
        }
        else
        {
            if(Ready)
            {
                AnalyticsEvents.Get.LogUIEvent("Respawn", string.Empty);
                Respawn();
            }
        }
    }

    public void OnClickMenu()
    {
        if(!mSkipAnim)
		{
            Sound.Get.Play(SoundNames.UI_MOVE);

            mSkipAnim = true;
            mClickedMenu = true;
        }
        else
        {
            if(Ready)
            {
                GoToMenu();
            }
        }
    }

    /// <summary>
    /// Only queues the video for ShowLevelUp; once Ready is true, this press has no direct action.
    /// </summary>
    public void OnClickVideo()
    {
        if(!mSkipAnim)
        {
            mSkipAnim = true;
            mClickedVideo = true;
        }
    }

    public void OnClickGoogle()
    {
        if(!mSkipAnim)
        {
            Sound.Get.Play(SoundNames.UI_MOVE);

            mSkipAnim = true;
            mClickedGoogle = true;
        }
        else
        {
            if(Ready)
            {
                Login.Get.GoogleConnect();
            }
        }
    }

    public void OnClickFacebook()
    {
        if(!mSkipAnim)
        {
            Sound.Get.Play(SoundNames.UI_MOVE);

            mSkipAnim = true;
            mClickedFacebook = true;
        }
        else
        {
            if(Ready)
            {
                Login.Get.FacebookConnect();
            }
        }
    }

    private void OnPadClickRespawn()
    {
        // Acts only while the pad holds priority. Once Ready is true the press has respawned, so
        // the cursor is hidden and both handlers are removed so that no later press fires again.
        if (PadInputUnity.Get.HaveThePriority)
        {
            OnClickRespawn();

            if (Ready)
            {
                PadInputUnity.Get.SetStateCursorInvisible();
                PadInputUnity.Get.ButtonBotPressed -= OnPadClickRespawn;
                PadInputUnity.Get.ButtonRightPressed -= OnPadClickMenu;
            }
        }
    }

    private void OnPadClickMenu()
    {
        if (PadInputUnity.Get.HaveThePriority)
        {
            OnClickMenu();

            if (Ready)
            {
                PadInputUnity.Get.ButtonBotPressed -= OnPadClickRespawn;
                PadInputUnity.Get.ButtonRightPressed -= OnPadClickMenu;
            }
        }
    }

   
    /// <summary>
    /// Gives XPByKill per kill plus XPBySecond per second, with only the time part floored. With 10
    /// per kill, 3 kills, 0.5 per second and 75.3 s alive, this is 30 + floor(37.65) = 67.
    /// </summary>
    public static float GetTotalXPByScore (LobbyPlayer player, float timeAlive)
    {
       

        return (TitleData.Get.ScoreXP.XPByKill * player.Stats.Kills) +
               Mathf.Floor(TitleData.Get.ScoreXP.XPBySecond * timeAlive);
    }

    private void Respawn()
    {

        Sound.Get.Play(SoundNames.UI_STARTGAME);
        MenuManager.Get.GoToMenu(MenuManager.MenuType.Game);
        MenuManager.Get.GoToMatchmaking(true);
    }

    private void GoToMenu()
    {
        // Undoes the in-game state: it leaves the match, restores the menu bars hidden in SwipeIn,
        // switches the music, turns the UI camera's listener back on and moves the mixer to the
        // menu snapshot over 0.1 s before opening the main menu.
        Matchmaking.Get.Disconnect();

        MenuManager.Get.MenuBars.enabled = true;

        Sound.Get.ChangePlaylist("music_1-2");

        MenuManager.Get.UI3DCamera.GetComponent<AudioListener>().enabled = true;

        MenuManager.Get.MenuSnapshot.TransitionTo(0.1f);

        MenuManager.Get.GoToMain(null);

        AnalyticsEvents.Get.LogUIEvent("MainMenu", string.Empty);
    }

    private IEnumerator UpdateUIResults(LobbyPlayer player)
    {
        // A coroutine runs synchronously up to its first yield, so this stamp happens while
        // SwipeIn is still running, after the XP award was computed.
        player.Stats.DeathTime = Time.realtimeSinceStartup;

        float timeAlive = player.Stats.DeathTime - player.Stats.StartTime;

        // The counters hold at zero for one second of scaled time before counting up.
        yield return new WaitForSeconds(1f);

  

		float timerLeaderboard = player.Stats.TimeWithCrown;
		int minutes = Mathf.FloorToInt(timeAlive / 60);
		int seconds = Mathf.FloorToInt(timeAlive - minutes * 60);

        int minutesLeaderboard = Mathf.FloorToInt(timerLeaderboard / 60);
        int secondsLeaderboard = Mathf.FloorToInt(timerLeaderboard - minutesLeaderboard * 60);

        // Closes an open leaderboard span. Clearing InLeaderboard keeps SetUIResults from adding
        // the same span again.
        if (player.Stats.InLeaderboard)
        {
            player.Stats.TimeInLeaderboard += Time.timeSinceLevelLoad - player.Stats.LastTimeInLeaderboard;
            player.Stats.InLeaderboard = false;
        }

        CurrentLevel.text = PlayerData.Get.StatsData.Level.ToString();
		NextLevel.text = (PlayerData.Get.StatsData.Level + 1).ToString();

        float lerpTime = 1f;
        float startTime = Time.timeSinceLevelLoad;

        // Counts every figure up from zero over one second. A skip jumps straight to the final
        // values and starts the XP bar.
        while(Time.timeSinceLevelLoad - startTime < lerpTime)
        {
            if(mSkipAnim)
            {
    	        SetUIResults();
                StartCoroutine(UpdateXP());
                yield break;
            }

            float perc = (Time.timeSinceLevelLoad - startTime) / lerpTime;

            float timerLerp = Mathf.Lerp(0, timeAlive, perc);
            float timerLeaderboardLerp = Mathf.Lerp(0, timerLeaderboard, perc);

            // Splits seconds into mm:ss: 75.3 s gives 1 minute and 15 seconds, shown as 01:15.
            minutes = Mathf.FloorToInt(timerLerp / 60);
            seconds = Mathf.FloorToInt(timerLerp - minutes * 60);

            minutesLeaderboard = Mathf.FloorToInt(timerLeaderboardLerp / 60);
            secondsLeaderboard = Mathf.FloorToInt(timerLeaderboardLerp - minutesLeaderboard * 60);

            int killsLerp = Mathf.RoundToInt(Mathf.Lerp(0, player.Stats.Kills, perc));
            int scoreLerp = Mathf.RoundToInt(Mathf.Lerp(0, player.Stats.ScoreBeforeDeath, perc));

            TimeAlive.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            LeaderboardTime.text = string.Format("{0:00}:{1:00}", minutesLeaderboard, secondsLeaderboard);

            Kills.text = killsLerp.ToString();
            Score.text = scoreLerp.ToString();

            yield return null;
        }
   
		SetUIResults();
        StartCoroutine(UpdateXP());
    }


    private void SetStartUIResults()
    {
        CurrentLevel.text = PlayerData.Get.StatsData.Level.ToString();
        NextLevel.text = (PlayerData.Get.StatsData.Level + 1).ToString();

        TimeAlive.text = string.Format("{0:00}:{1:00}", 0, 0);
        LeaderboardTime.text = string.Format("{0:00}:{1:00}", 0, 0); ;

        Kills.text = "0";
        Score.text = "0";
    }

    private void SetUIResults()
    {
        // Writes the final figures, both after a full count-up and on a skip. The leaderboard
        // field shows TimeWithCrown.
        float timeAlive = mStats.DeathTime - mStats.StartTime;

        int minutes = Mathf.FloorToInt(timeAlive / 60);
        int seconds = Mathf.FloorToInt(timeAlive - minutes * 60);
        TimeAlive.text = string.Format("{0:00}:{1:00}", minutes, seconds);

        if (mStats.InLeaderboard)
        {
            mStats.TimeInLeaderboard += Time.timeSinceLevelLoad - mStats.LastTimeInLeaderboard;
            mStats.InLeaderboard = false;
        }

        CurrentLevel.text = PlayerData.Get.StatsData.Level.ToString();
        NextLevel.text = (PlayerData.Get.StatsData.Level+1).ToString();

        minutes = Mathf.FloorToInt(mStats.TimeWithCrown / 60);
        seconds = Mathf.FloorToInt(mStats.TimeWithCrown - minutes * 60);
        LeaderboardTime.text = string.Format("{0:00}:{1:00}", minutes, seconds);

        Kills.text = mStats.Kills.ToString();
        Score.text = mStats.ScoreBeforeDeath.ToString();
    }

    private IEnumerator UpdateXP()
    {
        Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESS);
        Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);

        // The bar runs over 2.549 s, and a skip on any frame hands over to EndAnimation.
        float lerpTime = 2.549f;
        float startTime = Time.timeSinceLevelLoad;

        while (Time.timeSinceLevelLoad - startTime < lerpTime)
        {
            if (mSkipAnim)
            {
                EndAnimation();
                yield break;
            }

            float perc = (Time.timeSinceLevelLoad - startTime) / lerpTime;

            // Rounded so that the text shows whole XP.
            mCurrentXP = Mathf.Round(Mathf.Lerp(mStartXP, mStartXP + mXPWon, perc));
            ExperienceCount.text = (mCurrentXP - mTotalXpToCurrentLevel) + "/" + mNextLevelXP;

            ExperienceBarFill.fillAmount = (mCurrentXP - mTotalXpToCurrentLevel) / mNextLevelXP;

            // On each level crossed, the loop pauses for LevelUp and then moves startTime so that
            // perc resumes where it stopped. With perc at 0.4 the new start is now minus 1.0196 s,
            // so the time spent in LevelUp is not counted.
            if (mCurrentXP >= mTotalXpToNextLevel)
            {
                Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESS);
                Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);

                Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESSSTOP);

                yield return StartCoroutine(LevelUp());

                Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESS);
                Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);

                startTime = Time.timeSinceLevelLoad - perc * lerpTime;
            }

            yield return null;
        }
        
        EndAnimation();
    }

    private IEnumerator LevelUp()
    {
        // Shows the bar full, raises the level-up notification and waits until it is hidden. It
        // then shifts the level bounds up one level and refreshes the chest icon and level labels.
        PlayerData.Get.LevelUp();

        ExperienceCount.text = mNextLevelXP + "/" + mNextLevelXP;
        ExperienceBarFill.fillAmount = 1f;

        NotificationManager.Get.AddNotif(RequestEnum.LevelUp, string.Empty, string.Empty, string.Empty, string.Empty);

        // Two frames pass before the notification's active flag is polled.
        yield return null;
        yield return null;

        while(NotificationManager.Get.LevelUp.activeSelf)
        {
            yield return null;
        }

        UpdateNextChest();

        mNextLevelXP = PlayerSlot.Get.GetExperienceForLevel(PlayerData.Get.StatsData.Level + 1);
        // The old next-level total becomes the new floor, for example 450, and the new ceiling
        // adds the next level's need.
        mTotalXpToCurrentLevel = mTotalXpToNextLevel;
        mTotalXpToNextLevel += mNextLevelXP;

        CurrentLevel.text = PlayerData.Get.StatsData.Level.ToString();
        NextLevel.text = (PlayerData.Get.StatsData.Level + 1).ToString();
    }

    private void EndAnimation()
    {
        // Setting mSkipAnim makes later presses take the Ready path. The bar jumps to mStartXP +
        // mXPWon, which can lie past the current ceiling after a skip, and ShowLevelUp then plays
        // the levels not yet shown.
        mSkipAnim = true;
    
        Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESS);
        Sound.Get.StopAllOfSound(SoundNames.UI_PLAYERLEVELPROGRESSLOOP);

        Sound.Get.Play(SoundNames.UI_PLAYERLEVELPROGRESSSTOP);

        mCurrentXP = mStartXP + mXPWon;
        ExperienceCount.text = (mCurrentXP - mTotalXpToCurrentLevel) + "/" + mNextLevelXP;

        ExperienceBarFill.fillAmount = (mCurrentXP - mTotalXpToCurrentLevel) / mNextLevelXP;

        // Stats are saved here, once the XP animation ends or is skipped.
        PlayerData.Get.Save(mStats);

        StartCoroutine(ShowLevelUp());

    }

    private IEnumerator ShowLevelUp()
    {
        // Any queued menu or respawn press is dropped before each remaining level-up, so the
        // player sees the notification and must press again.
        while (mCurrentXP >= mTotalXpToNextLevel)
        {
            mClickedMenu = false;
            mClickedRespawn = false;

            yield return StartCoroutine(LevelUp());

            ExperienceCount.text = (mCurrentXP - mTotalXpToCurrentLevel) + "/" + mNextLevelXP;

            ExperienceBarFill.fillAmount = (mCurrentXP - mTotalXpToCurrentLevel) / mNextLevelXP;
            
        }

		// When ShowVideoAdEveryFewDeaths returns true, queued menu, respawn and video presses are
		// dropped as well. Queued Facebook or Google presses are kept.
		if (MenuManager.Get.ShowVideoAdEveryFewDeaths())
        {
			mClickedMenu = false;
			mClickedRespawn = false;
            mClickedVideo = false;
			
        }

    
        

        // From here on, presses act directly, and only the first queued choice in the chain below
        // runs.
        Ready = true;
        AnalyticsEvents.Get.LogEventsToServer();

        if (mClickedMenu)
        {
            GoToMenu();
        }
        else if (mClickedRespawn)
        {
            Respawn();
        }
        else if (mClickedVideo)
        {
            TryWeapon.ShowVideo();
        }
        else if (mClickedFacebook)
        {
            Login.Get.FacebookConnect();
        }
        else if (mClickedGoogle)
        {
            Login.Get.GoogleConnect();
        }

       

    }

    private void UpdateNextChest()
    {
        // The level being worked toward picks the chest, and Gold wins when both intervals divide
        // it. With Silver every 5 levels and Gold every 10, level 10 gives Gold, 15 gives Silver
        // and 7 gives Bronze.
        ChestRarity rarity = ChestRarity.Bronze;

        if ((PlayerData.Get.StatsData.Level + 1) % TitleData.Get.Economy.SilverChestLevel == 0)
        {
            rarity = ChestRarity.Silver;
        }

        if ((PlayerData.Get.StatsData.Level + 1) % TitleData.Get.Economy.GoldChestLevel == 0)
        {
            rarity = ChestRarity.Gold;
        }

        // The enum's int value indexes ChestsSprites.
        NextChest.sprite = RewardsManager.Get.ChestsSprites[(int)rarity];
    }
}
