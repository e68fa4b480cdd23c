/*
 * Drives the in-game HUD through one instance reachable from the static Get property, which Awake
 * sets before hiding its own object. Each frame Update opens or closes the scoreboard with Left
 * Shift and keeps the pause panel in step with Game.Get.Paused. Tab toggles the ping,
 * master-client and FPS readouts. Update also compares the cached player state with the local
 * player's state, so UpdateState runs only when it changes. The public methods play hit, medal and
 * wave animations and pass weapon and ammo changes on to the UIWeaponGame. The button handlers
 * leave the match or resume, and RefreshControls picks which control overlays show from the
 * selected control scheme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UIGameCamera : MonoBehaviour
{
    /// <summary>
    /// Set by Awake, so the last instance to wake is the one Get returns; until one wakes, Get
    /// returns null.
    /// </summary>
    private static UIGameCamera sInstance;

    [Header("Canvas")]
    public GameObject VignettingLowHp;
    public GameObject Reconnect;
    public GameObject GameCanvas;
    public GameObject PlayerCanvas;
    public Canvas PausePanel;

    [Header("Player Info")]
    public Image Vignetting;
    public Animator HitAnimator;
    public UIWeaponGame MainWeapon;
    public TextMeshProUGUI Medals;
    public GameObject BonusAnimRoot;
    public Animator WaveClearAnimation;
    /// <summary>
    /// RefreshControls indexes entries 0 to 5 directly, so the list needs at least six entries;
    /// HideControls goes over however many there are.
    /// </summary>
    public List<GameObject> AllControls;

    [Header("Medals Drop")]
    public Animator MedalsAnimator;
    public TextMeshProUGUI MedalsAnimText;

    [Header("Scoreboard")]
    public Text Arena;
    public UIKilledBy KilledBy;
    public GameObject Scoreboard;

    [Header("Debug")]
    public Text Ping;
    public Text MasterClient;
    public Text FPS;

    [Header("Misc")]
    public UIBuddyInfo BuddyInfo;

    [Header("Tutorial")]
    public Transform TutorialPanel;
    public GameObject TutoMove;
    public GameObject TutoShoot;
    public GameObject TutoShoot2;
    public GameObject TutoDash;
    public GameObject PauseButton;

    /// <summary>
    /// Last state handled by UpdateState; it starts at the enum's default value, so a player whose
    /// state equals that default does not trigger UpdateState until the state changes.
    /// </summary>
    private PlayerController.PlayerState mPlayerState;
    private bool mPlayerConnected;

    public static UIGameCamera Get { get { return sInstance; } }

    /// <summary>
    /// Tint written to the vignette image by PlayHitAnim.
    /// </summary>
    private static Color sHitColor = new Color(0.8980392f,0.09803922f,0.07450981f,1.0f);

    public static Color NotEnoughMedalsColor = new Color(0.8235294f, 0.078431375f, 0.078431375f, 1.0f);

    #region UNITYMETHODS

    /// <summary>
    /// The object is deactivated right after registering, so the HUD stays hidden until something
    /// activates it, and OnEnable then refreshes the controls.
    /// </summary>
    void Awake()
    {
        sInstance = this;
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        RefreshControls();
    }

    void Update()
    {
        // Shift opens the scoreboard only when P isn't held and the game isn't paused; releasing
        // Shift always closes it.
        if (Input.GetKeyDown(KeyCode.LeftShift) && !Input.GetKey(KeyCode.P) && !Game.Get.Paused) ShowScoreboard();
        else if (Input.GetKeyUp(KeyCode.LeftShift)) HideScoreboard();
        // Assigning only on a mismatch keeps the panel following the pause flag without writing to
        // it every frame.
        if (PausePanel.enabled != Game.Get.Paused) PausePanel.enabled = Game.Get.Paused;

        // The three debug texts are flipped separately, so if they start out of step with each
        // other they stay out of step.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            FPS.enabled = !FPS.enabled;
            MasterClient.enabled = !MasterClient.enabled;
            Ping.enabled = !Ping.enabled;
        }

        // FPS.enabled alone decides whether all three readouts are refreshed.
        if (FPS.enabled)
        {
            Ping.text = PhotonNetwork.networkingPeer.RoundTripTime.ToString();
            MasterClient.text = PhotonNetwork.isMasterClient.ToString();
            FPS.text = Mathf.Round(PlayerData.Get.FPS).ToString();
        }

        var player = Game.Get.MyPlayer;
        // With no local player the state check is skipped.
        if (player == null) return;

        if (mPlayerState != player.State) UpdateState();

    }
    #endregion

    /// <summary>
    /// Positive counts get a leading plus sign, e.g. 5 shows "+5"; zero and negatives show as they
    /// are, e.g. -3 shows "-3". The animation restarts from its first frame on each call.
    /// </summary>
    public void PlayDropMedalFX(int medalCount)
    {
        if (medalCount > 0) MedalsAnimText.text = "+" + medalCount.ToString();
        else MedalsAnimText.text = medalCount.ToString();
        MedalsAnimator.Play("A_UI_DropMedal", 0, 0.0f);
    }

    public void PlayPortalHitFx()
    {

    }

    public void FlagDropped()
    {
    }

    public void FlagReturned()
    {
    }

    /// <summary>
    /// The vignette is set back to the hit color on every hit before the Hit animation plays.
    /// </summary>
    public void PlayHitAnim()
    {
        Vignetting.color = sHitColor;
        HitAnimator.Play("Hit");
    }

    public void UpdateWeapon(Weapon current)
    {
        MainWeapon.ChangeWeapon(current);
    }

    public void UpdateAmmo(int ammo, int total)
    {
        MainWeapon.UpdateAmmo(ammo, total);
    }

    public void ShowReload()
    {

    }

    public void HideReload()
    {
    }

    public void PlayWaveClearedAnim()
    {
        WaveClearAnimation.Play("WaveCleared");
    }

    #region BUTTONLISTENERS

    public void OnClickPlay()
    {
        // Sends a Restart RPC to every client, this one included.
        Game.Get.MyPhotonView.RPC("Restart", PhotonTargets.All);
    }

    public void OnClickResume()
    {
        Game.Get.Paused = false;
    }

    /// <summary>
    /// With a local player, the leave event is logged and a Die RPC goes to all clients in place of
    /// leaving directly; LeaveGame is called here only when there is no player. Either way the
    /// pause is cleared.
    /// </summary>
    public void OnClickQuit()
    {
        if (Game.Get.MyPlayer != null) AnalyticsEvents.Get.LogMatchLeftEvent(Game.Get.MyPlayer.GetMatchParameters(), PlayerData.Get.Currencies.TemporaryMedals);
        if (Game.Get.MyPlayer != null) Game.Get.MyPlayer.MyPhotonView.RPC("Die", PhotonTargets.All, -1,0,PhotonNetwork.ServerTimestamp);
        else Game.Get.LeaveGame();
        Game.Get.Paused = false;
    }

    /// <summary>
    /// Leaves the match and switches back to the main menu: the menu bars, menu music, the menu
    /// camera's audio listener and the menu audio snapshot come back, and the in-game listener
    /// object is destroyed.
    /// </summary>
    public void OnClickDisconnect()
    {
        Reconnect.SetActive(false);
        // Match parameters are logged before LeaveGame runs, when there is still a local player.
        if (Game.Get.MyPlayer != null) AnalyticsEvents.Get.LogMatchLeftEvent(Game.Get.MyPlayer.GetMatchParameters(), PlayerData.Get.Currencies.TemporaryMedals);
        Game.Get.LeaveGame();
        Game.Get.Paused = false;
        MenuManager.Get.MenuBars.enabled = true;
        Sound.Get.ChangePlaylist("music_1-2");

        Destroy(Game.Get.PlayerListener.gameObject);
        MenuManager.Get.UI3DCamera.GetComponent<AudioListener>().enabled = true;
        MenuManager.Get.MenuSnapshot.TransitionTo(0.1f);
        MenuManager.Get.GoToMain(null);

        AnalyticsEvents.Get.LogUIEvent("MainMenu", string.Empty);
    }

    public void ShowScoreboard()
    {
        if (!Scoreboard.activeInHierarchy) Scoreboard.SetActive(true);
    }

    public void HideScoreboard()
    {
        Scoreboard.SetActive(false);
    }

    /// <summary>
    /// Entries 0, 2 and 5 always show; 1 and 3 show for every scheme except AimPad, and 4 only for
    /// AimPad, so choosing AimPad swaps 1 and 3 out for 4.
    /// </summary>
    public void RefreshControls()
    {
        OptionMenu.Controls c = PlayerData.Get.SelectedControls;
        AllControls[0].SetActive(true);
        AllControls[1].SetActive(c != OptionMenu.Controls.AimPad);
        AllControls[2].SetActive(true);
        AllControls[3].SetActive(c != OptionMenu.Controls.AimPad);
        AllControls[4].SetActive(c == OptionMenu.Controls.AimPad);
        AllControls[5].SetActive(true);
    }

    /// <summary>
    /// RefreshControls, or the next OnEnable, brings the entries back.
    /// </summary>
    public void HideControls()
    {
        for (int i = 0; i < AllControls.Count; i++)
        {
            AllControls[i].SetActive(false);
        }
    }

    /// <summary>
    /// The new state is cached first, so Update won't call this again until the state changes.
    /// Alive shows both canvases and Dead hides only the game canvas; any other state is cached but
    /// changes nothing.
    /// </summary>
    void UpdateState()
    {
        mPlayerState = Game.Get.MyPlayer.State;
        switch (mPlayerState)
        {
            case PlayerController.PlayerState.Alive:
                GameCanvas.SetActive(true);
                PlayerCanvas.SetActive(true);
                break;
            case PlayerController.PlayerState.Dead:
                GameCanvas.SetActive(false);
                PlayerCanvas.SetActive(true);
                break;
        }
    }
    #endregion

    #region PRIVATE_METHODS
    bool MyPlayerAndLobbyPIsntNull()
    {
        if (Game.Get.MyPlayer != null && Game.Get.MyPlayer.LobbyPlayer != null)
        {
            return true;
        }
        return false;
    }
    #endregion

    #region PAD
    /// <summary>
    /// Pad handlers act only while paused, so a pad press during play does nothing.
    /// </summary>
    void OnPadClickResume()
    {
        if (Game.Get.Paused) OnClickResume();
    }

    void OnPadClickDisconnect()
    {
        if (Game.Get.Paused) OnClickDisconnect();
    }

    #endregion
}
