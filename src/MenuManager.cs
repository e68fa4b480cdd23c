using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Audio;
#if FB_APP
using Facebook.Unity;
#endif

public class MenuManager : MonoBehaviour
{
    public Animator LeftBarAnimator;
    public bool MenuBarIsVertical;
    public Canvas MenuBars;
    public GameObject WaitingCanvas;
    public GameObject QuitPopup;
    public GameObject OptionsMenu;
    public GameObject ReedemPanel;
    public GameObject MainMenu;
    public List<GameObject> Menus;
    public Animator UI3DCamera;
    public Camera ChestBackgroundCamera;
    public UILittleNotification FriendOnlineNotif;
    public UILittleNotification RequestNotif;
    private Camera m3DCamera;
    private AudioListener mListener;

    public UIPlayBox PlayBox;
    public UISkinBox SkinBox;
    public UIWeaponBox WeaponBox;

    public AudioMixerSnapshot DefaultSnapshot;
    public AudioMixerSnapshot MenuSnapshot;
    public AudioMixerSnapshot DeadSnapshot;

    public TextMeshProUGUI Version;

    public enum MenuType
    {
        Main,
        Heroes,
        Weapons,
        Shop,
        Leaderboards,
        Selection,
        Results,
        Chest,
        Game,
        MENU_COUNT
    }

    public MenuType CurrentMenu { get; private set; }

    private MenuType mPreviousMenu = (MenuType)(-1);

    private int mVideoCount = 0;
    private bool mShowAds = false;

    public float SwipeDuration = 0.3f;

    private RectTransform mRectTransform;

    public bool TeamMode
    {
        get { return ModeDropdown.value == 2; }
    }

    private int mEnableWaitingPanelCount = 0;

    public Texture2D MainCursorTexture;
    public Texture2D HoverCursorTexture;
    public Texture2D GameCursorTexture;

    private Coroutine mSwipeIn;
    private Coroutine mSwipeOut;
    private RectTransform mSwipeInTransform;
    private RectTransform mSwipeOutTransform;

    public GameObject LogoutCanvas;
    public Dropdown MapDropdown;
    public Dropdown ModeDropdown;

    public Animation ShopButtonAnimation;
    public ShopMenu Shop;
    public GameObject ShopNotification;
    public ScrollRect ShopScrollRect;
    public RectTransform ShopContentPanel;
    public RectTransform ShopGemSection;
    public RectTransform ShopMedalsSection;

    public UIResults ResultsScreen;

    public Purchaser IAP;

    private bool mQuitMenuVisibility = false;

    private static MenuManager sInstance;
    public static MenuManager Get { get { return sInstance; } }

    public delegate void EventHandler();

    // Use this for initialization
    void Awake()
    {
        mListener = UI3DCamera.GetComponent<AudioListener>();
        m3DCamera = UI3DCamera.GetComponent<Camera>();

        sInstance = this;

        for (int i = (int)MenuType.Heroes; i < (int)MenuType.MENU_COUNT; ++i)
        {
            Menus[i].GetComponent<Canvas>().enabled = false;
            Menus[i].GetComponent<RectTransform>().SendMessage("SwipeOut", SendMessageOptions.DontRequireReceiver);
        }

        EnableWaitingPanel(true);

        PhotonNetwork.UseRpcMonoBehaviourCache = true;

        mRectTransform = GetComponent<RectTransform>();

        CurrentMenu = MenuType.Main;
        Menus[(int)CurrentMenu].GetComponent<Canvas>().enabled = true;
    }

    // Use this for initialization
    void Start()
    {
        Version.text = PlayerData.Get.Version + " © Dorvovio";
        // The map and mode of the last start.
        MapDropdown.value = int.Parse(PlayerData.Get.MyCookieData.Map);
        ModeDropdown.value = int.Parse(PlayerData.Get.MyCookieData.Mode);
        BuddyXp.Get.Enabled = ModeDropdown.value == 1;
        // The chosen map's arena stands behind the menu.
        StartCoroutine(ChangeMap(false));
    }




    void OnEnable()
    {

    }

    // Update is called once per frame
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (OptionsMenu.GetComponent<Canvas>().enabled)
            {
                OptionsMenu.GetComponent<Canvas>().enabled = false;
            }
            else if (CurrentMenu == MenuType.Main)
            {
                mQuitMenuVisibility = !mQuitMenuVisibility;
                QuitPopup.GetComponent<Canvas>().enabled = mQuitMenuVisibility;
            }
            else if (CurrentMenu == MenuType.Results)
            {
                ResultsScreen.OnClickMenu();
            }
            else
            {
                MainMenu.GetComponent<Toggle>().isOn = true;
            }
        }
    }

    public void Quit()
    {
        Matchmaking.Get.Disconnect();
    }

    public void ShowVideoAd(string id)
    {
        if (AdsManager.Get.ShowRewardedVideo(id))
        {
            mVideoCount = 0;
            AdsManager.Get.RewardedVideoCompleted += Get_RewardedVideoCompleted;
            Sound.Get.ChangeMusicVolume(0.0f);
        }
    }

    private void Get_RewardedVideoCompleted()
    {
        AdsManager.Get.RewardedVideoCompleted -= Get_RewardedVideoCompleted;

        if (PlayerData.Get.MyCookieData.MusicOn)
            Sound.Get.ChangeMusicVolume(1.0f);
    }

    public bool ShowVideoAdEveryFewDeaths()
    {
        if (PlayerData.Get.NoAds) return false;

        mVideoCount++;

        if (mVideoCount == TitleData.Get.Economy.DeathsBeforeVideoAd && !PlayerData.Get.NoAds)
        {
            // The count starts again whether or not an ad could be shown.
            mVideoCount = 0;
            if (AdsManager.Get.ShowInterstitial("Interstitial"))
            {
                AdsManager.Get.InterstitialCompleted += Get_InterstitialCompleted;
                Sound.Get.ChangeMusicVolume(0.0f);
                return true;
            }
        }
        return false;
    }

    private void Get_InterstitialCompleted()
    {
        AdsManager.Get.InterstitialCompleted -= Get_InterstitialCompleted;
        if (PlayerData.Get.MyCookieData.MusicOn)
            Sound.Get.ChangeMusicVolume(1.0f);
    }

    public void OnClickChangeMap(Dropdown dropdown)
    {
        if (WaitingCanvas.activeSelf)
        {
            return;
        }
        PlayerData.Get.MyCookieData.Map = MapDropdown.value.ToString();
        PlayerData.Get.MyCookieData.Mode = ModeDropdown.value.ToString();
        DataAccess.SaveCookie(PlayerData.Get.MyCookieData);

        if (PhotonNetwork.inRoom)
            Matchmaking.Get.Disconnect();

        StartCoroutine(ChangeMap(false));
    }

    public void OnClickChangeMode(Dropdown dropdown)
    {
        if (WaitingCanvas.activeSelf)
        {
            return;
        }
        BuddyXp.Get.Enabled = dropdown.value == 1;
        PlayerData.Get.MyCookieData.Map = MapDropdown.value.ToString();
        PlayerData.Get.MyCookieData.Mode = ModeDropdown.value.ToString();
        DataAccess.SaveCookie(PlayerData.Get.MyCookieData);
        Matchmaking.Get.Disconnect();
        StartCoroutine(ChangeMap(false));
    }

    public IEnumerator ChangeMap(bool reconnect)
    {
        int index = MapDropdown.value;
        EnableWaitingPanel(true);
        yield return StartCoroutine(DorvovioSceneManager.Get.LoadBackgroundScene(index));
        EnableWaitingPanel(false);

        if (reconnect)
        {
            Matchmaking.Get.ConnectToMaster(DorvovioSceneManager.Get.SceneIndex, string.Empty);
        }
    }

    public void ShowLoginPopup()
    {
        Sound.Get.Play(SoundNames.UI_POPUP);
        NotificationManager.Get.LoginPopup.SetActive(true);
    }

    public void CloseLoginPopup()
    {
        NotificationManager.Get.LoginPopup.SetActive(false);
    }

    public void ShowSessionExpired()
    {

    }

    public void ShowVersionExpired()
    {

    }

    public void EnableWaitingPanel(bool enable)
    {
        if (enable)
        {
            if (++mEnableWaitingPanelCount == 1)
                WaitingCanvas.SetActive(enable);
        }
        else
        {
            --mEnableWaitingPanelCount;
            if (mEnableWaitingPanelCount <= 0)
            {
                mEnableWaitingPanelCount = 0;
                WaitingCanvas.SetActive(enable);
            }
        }
    }

    public void ActivateCameras(bool enable)
    {
        ChestBackgroundCamera.enabled = enable;
        m3DCamera.enabled = enable;
        mListener.enabled = enable;
        gameObject.SetActive(enable);
    }

    public void LeaveRoom()
    {
        Matchmaking.Get.Disconnect();

        if (SocialManager.Get != null && SocialManager.Get.Party.Count > 1)
            SocialManager.Get.LeaveParty();

        GoToMain(null);

        if (SocialManager.Get == null || SocialManager.Get.Party == null || SocialManager.Get.Party.Count == 0)
            PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.Online);
        else
            PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.LFG);

    }



    public void GoToMenu(MenuType menu)
    {
        GoToMenu(menu, (int)CurrentMenu < (int)menu);
    }

    private void GoToMenu(MenuType menu, bool swipeFromRight)
    {
        mPreviousMenu = CurrentMenu;


        CloseLoadOut();

        if (mSwipeIn != null)
        {
            StopCoroutine(mSwipeIn);
            mSwipeInTransform.localPosition = Vector3.zero;
        }

        if (mSwipeOut != null)
        {
            StopCoroutine(mSwipeOut);

            float endPos = -mRectTransform.rect.width;
            mSwipeOutTransform.localPosition = new Vector3(endPos, 0.0f, 0.0f);
        }

        CurrentMenu = menu;

        if (mPreviousMenu != CurrentMenu)
        {
            for (int i = 0; i < (int)MenuType.MENU_COUNT; ++i)
            {
                if (i == (int)menu)
                {
                    mSwipeIn = StartCoroutine(SwipeIn(Menus[i].GetComponent<RectTransform>(), swipeFromRight));
                }
                else if (i == (int)mPreviousMenu)
                {
                    mSwipeOut = StartCoroutine(SwipeOut(Menus[i].GetComponent<RectTransform>(), swipeFromRight));
                }
            }
        }
    }

    public void GoBack()
    {
        GoToMenu(mPreviousMenu);
    }

    public void OnClickCloseButton()
    {
        Sound.Get.Play(SoundNames.UI_BACK);
    }

    public void GoToMain(Toggle toggle = null)
    {
        if (toggle != null && !toggle.isOn)
        {
            return;
        }
        Sound.Get.Play(SoundNames.UI_POPUP);
        GoToMenu(MenuType.Main);
    }

    public void GoToHeroes(Toggle toggle = null)
    {
        if (toggle != null && !toggle.isOn)
        {
            return;
        }
        Sound.Get.Play(SoundNames.UI_POPUP);
        GoToMenu(MenuType.Heroes);
    }

    public void GoToWeapons(Toggle toggle = null)
    {
        if (toggle != null && !toggle.isOn)
        {
            return;
        }
        Sound.Get.Play(SoundNames.UI_POPUP);
        GoToMenu(MenuType.Weapons);
    }

    public void GoToChest()
    {
        Sound.Get.Play(SoundNames.UI_MOVE);
        GoToMenu(MenuType.Chest);
    }

    public void GoToSocial()
    {
    }

    public void GoToLeaderboards(Toggle toggle = null)
    {
        if (toggle != null && !toggle.isOn)
        {
            return;
        }
        AnalyticsEvents.Get.LogUIEvent("Leaderboard", string.Empty);
        Sound.Get.Play(SoundNames.UI_POPUP);
        GoToMenu(MenuType.Leaderboards);
    }

    public void GoToAchievements()
    {
    }

    public void GoToOptions()
    {
    }

    public void GoToShop(Toggle toggle = null)
    {
        if (toggle != null && !toggle.isOn)
        {
            return;
        }
        AnalyticsEvents.Get.LogUIEvent("Shop", string.Empty);
        Sound.Get.Play(SoundNames.UI_POPUP);
        GoToMenu(MenuType.Shop);
        ShopScrollRect.verticalNormalizedPosition = 1.0f;
        AnalyticsManager.Get.LogEnterShop();

    }

    public void GoToGemShop(Toggle toggle = null)
    {
        var totalContentSize = ShopContentPanel.sizeDelta.y;
        var offset = System.Math.Abs(ShopGemSection.anchoredPosition.y) + ShopScrollRect.viewport.rect.height / 2.0f; ;
        ShopScrollRect.verticalNormalizedPosition = 1.0f - offset / totalContentSize;
    }

    public void GoToMedalsShop(Toggle toggle = null)
    {
        var totalContentSize = ShopContentPanel.sizeDelta.y;
        var offset = System.Math.Abs(ShopMedalsSection.anchoredPosition.y) + ShopScrollRect.viewport.rect.height / 2.0f; ;
        ShopScrollRect.verticalNormalizedPosition = 1.0f - offset / totalContentSize;
    }

    public void GoToCurrencyShop()
    {
        CloseLoadOut();

        if (PlayFabServer.Get.PlayFabId != null)
        {
            GoToShop(null);
        }
    }

    public void GoToResults()
    {
        GoToMenu(MenuType.Results);
    }

    public void GoToMatchmaking()
    {
        GoToMatchmaking(false);
    }

    public void GoToMatchmaking(bool respawn)
    {
        if (PlayFabServer.Get.IsLoggedIn() == false)
        {
            NotificationManager.Get.ShowReconnect();
            return;
        }

        bool tryWeapon = PlayerData.Get.MyUserData.TryWeapon > 0;
        int weaponId = tryWeapon ? PlayerData.Get.MyUserData.TryWeapon : PlayerData.Get.MyUserData.PrimaryWeapon;
        Sound.Get.Play(SoundNames.UI_STARTGAME);
        CloseLoadOut();

        EnableWaitingPanel(true);


        int sceneIndex = DorvovioSceneManager.Get.SceneIndex;
        if (!respawn)
        {
            sceneIndex = Random.Range(0, 2);
        }

        if (PlayerData.Get.MyCookieData.TutorialCompleted == false)
        {
            sceneIndex = 0;
        }

        Matchmaking.Get.ConnectToMaster(sceneIndex, string.Empty, true);
    }




    public void CloseLoadOut()
    {
    }

    public void CheckSession()
    {
        if (PlayerData.Get.IsGuest)
        {
            return;
        }

        if (PlayFabServer.Get.IsLoggedIn() == false)
            return;

        List<string> keys = new List<string>();
        keys.Add("LoginTime");
        PlayFabServer.Get.GetUserData(PlayerData.Get.UserId, keys, OnLoginTimeReceived);
    }

    private void OnLoginTimeReceived(Dictionary<string, string> result)
    {
        string loginTime;
        if (result.TryGetValue("LoginTime", out loginTime))
        {
            if (loginTime != PlayerData.Get.LoginTime.ToString())
            {
                ShowSessionExpired();
            }
        }
    }

    private IEnumerator SwipeIn(RectTransform rectTransform, bool swipeFromRight)
    {
        mSwipeInTransform = rectTransform;

        rectTransform.GetComponent<Canvas>().enabled = true;

        float startPos = mRectTransform.rect.width;

        if (MenuBarIsVertical)
        {
            startPos = -mRectTransform.rect.height;
        }

        if (!swipeFromRight)
            startPos = -startPos;

        float ratio = 0.0f;
        do
        {
            if (MenuBarIsVertical)
                rectTransform.localPosition = new Vector3(0, startPos * (1.0f - ratio), 0);
            else
                rectTransform.localPosition = new Vector3(startPos * (1.0f - ratio), 0, 0);

            ratio += Time.deltaTime / SwipeDuration;
            yield return null;
        } while (ratio < 1.0f);

        rectTransform.localPosition = Vector3.zero;
        rectTransform.SendMessage("SwipeIn", SendMessageOptions.DontRequireReceiver);
    }

    private IEnumerator SwipeOut(RectTransform rectTransform, bool swipeFromRight)
    {
        mSwipeOutTransform = rectTransform;

        float endPos = -mRectTransform.rect.width;

        if (MenuBarIsVertical)
        {
            endPos = mRectTransform.rect.height;
        }

        if (!swipeFromRight)
            endPos = -endPos;

        float ratio = 0.0f;
        do
        {
            if (MenuBarIsVertical)
                rectTransform.localPosition = new Vector3(0, endPos * ratio, 0);
            else
                rectTransform.localPosition = new Vector3(endPos * ratio, 0, 0);

            ratio += Time.deltaTime / SwipeDuration;
            yield return null;
        } while (ratio < 1.0f);

        if (MenuBarIsVertical)
            rectTransform.localPosition = new Vector3(0, endPos, 0);
        else
            rectTransform.localPosition = new Vector3(endPos, 0, 0);
        rectTransform.GetComponent<Canvas>().enabled = false;
        rectTransform.SendMessage("SwipeOut", SendMessageOptions.DontRequireReceiver);
    }
}
