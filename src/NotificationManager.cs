/*
 * Queues and shows menu pop-ups such as friend notices, level-up, rewards, reconnect and the
 * tutorial-complete screen, through one instance reached via Get. AddNotif routes each request by
 * type: friend requests go into the friend notification's queue, while a level-up only raises a
 * flag. AddNotif then re-enables the component so that Update calls ShowPriorityRequest each
 * frame. That method holds back new pop-ups while the friend or level-up pop-up is visible, serves
 * queued friend requests before a pending level-up, and shows only one per pass.
 */
using UnityEngine;
using System.Collections.Generic;

public class NotificationManager : MonoBehaviour
{
    public GameObject LevelUp;
    public Animator LevelUpAnim;

    public RedeemPopup RedeemCouponPopup;
    public Animator RedeemCouponPopupAnim;

    public GameObject FriendRequest;

    public GameObject TutorialCompleted;
    public Animator TutorialCompletedAnim;

    public GameObject LoginPopup;

    public UIShopPopup ShopPopup;

    public Animator ReconnectAnim;

    bool mNewLevelUp = false;
    bool mChestAnimPlayed = false;

    private static NotificationManager sInstance;
    public static NotificationManager Get { get { return sInstance; } }

    void Awake()
    {
        // A second instance removes only this component, not its game object, and returns before
        // touching any shared state.
        if (sInstance != null && sInstance != this)
        {
            Destroy(this);
            return;
        }
        sInstance = this;

        LevelUp.SetActive(false);
        FriendRequest.SetActive(false);

        mNewLevelUp = false;
        if (PlayerData.Get.IsGuest)
        {
            return;
        }
        
        if (PlayerData.Get.NewUser)
        {
            // Uses MenuManager.Get, so the MenuManager instance must already be set when this runs
            // for a new user.
            ClosePopupFreeChest();
        }
    }

    void Update()
    {
        ShowPriorityRequest();
    }

    public void ShowTutorialCompleted()
    {
        TutorialCompleted.SetActive(true);
        TutorialCompletedAnim.Play("A_UI_RewardOpen");
    }

    public void AddNotif(RequestEnum type, string userId = "", string facebookId = "", string imageUrl = "", string playerName = "")
    {
        Request request = new Request();
        request.UserId = userId;
        request.FacebookId = facebookId;
        request.ImageUrl = imageUrl;
        request.PlayerName = playerName;
        request.RequestType = type;

        switch (type)
        {
            case RequestEnum.FriendRequest:
            case RequestEnum.FriendOnline:
            case RequestEnum.FriendNewRequestSent:
                ShowFriendRequest(request);
                break;

            case RequestEnum.PartyRequest:
                // An invite that arrives while already in a party of two or more is declined
                // automatically; otherwise nothing is shown here.
                if(SocialManager.Get.Party.Count > 1)
                {
                    SocialManager.Get.DeclineToJoinParty(userId);
                }
                break;

            case RequestEnum.MatchmakingRequest:
            case RequestEnum.MatchmakingWaiting:
            case RequestEnum.MatchmakingCanceled:
                break;

            case RequestEnum.LevelUp:
                // Only flagged here; ShowPriorityRequest shows it on a later frame once no other
                // pop-up is visible.
                mNewLevelUp = true;
                break;
        }

        // Restarts Update so the queued request gets picked up.
        this.enabled = true;
    }

    public void CloseCurrentNotif(RequestEnum type)
    {
        switch (type)
        {
            case RequestEnum.FriendRequest:
            case RequestEnum.FriendOnline:
            case RequestEnum.FriendNewRequestSent:
                CloseFriendRequest();
                break;

            case RequestEnum.PartyRequest:
            case RequestEnum.MatchmakingRequest:
            case RequestEnum.MatchmakingWaiting:
            case RequestEnum.MatchmakingCanceled:
                break;

            case RequestEnum.LevelUp:
                CloseLevelUpNotif();
                break;

        }
    }

    public void ClosePopupFreeChest()
    {
        MenuManager.Get.MenuBars.enabled = true;
        MenuManager.Get.GoToMain(null);
        TutorialCompleted.SetActive(false);
    }

    public void ShowRedeemCouponPopup(List<RewardsManager.ItemInstance> items)
    {
        RedeemCouponPopup.gameObject.SetActive(true);
        RedeemCouponPopupAnim.Play("A_UI_RewardOpen");
        RedeemCouponPopup.Init(items);
        // Refreshes the inventory so the redeemed items appear in it.
        PlayFabServer.Get.GetInventory();
        Sound.Get.Play(SoundNames.UI_PLAYERLEVELUP);
    }

    public void ShowChestWon()
    {
        RedeemCouponPopup.gameObject.SetActive(true);
        RedeemCouponPopupAnim.Play("A_UI_RewardOpen");
        RedeemCouponPopup.ShowChest();
        Sound.Get.Play(SoundNames.UI_PLAYERLEVELUP);
    }

    public void ShowReconnect() {
        // Never shown during a match.
        if (MenuManager.Get.CurrentMenu != MenuManager.MenuType.Game)
        {
            ReconnectAnim.Play("A_UI_ShopPopUp");
            // Blocks clicks on the menu beneath while the popup is visible.
            ReconnectAnim.GetComponent<CanvasGroup>().blocksRaycasts = true;
         }
    }

    public void HideReconnect() {
        ReconnectAnim.Play("A_UI_RewardNormal");
        ReconnectAnim.GetComponent<CanvasGroup>().blocksRaycasts = false;
        // Without a login, only the server connection is retried; matchmaking reconnects with the
        // current scene index only for players who finished the tutorial.
        if (!PlayFabServer.Get.IsLoggedIn())
        {
            PlayFabServer.Get.ConnectToPlayfab();
        }
        else if (PlayerData.Get.MyCookieData.TutorialCompleted)
        {
            Matchmaking.Get.ConnectToMaster(DorvovioSceneManager.Get.SceneIndex);
        }
    }

    private bool IsCurrentNotifPlaying()
    {

        if (FriendRequest && FriendRequest.activeSelf)
            return true;

        if (LevelUp && LevelUp.activeSelf)
            return true;

        return false;
    }

    private void ShowPriorityRequest()
    {
        if (IsCurrentNotifPlaying())
            return;

        // Friend requests take priority: one queued request is started and the pass ends before
        // level-up is checked.
        if (FriendRequest)
        {
            if (FriendRequest.activeSelf)
                return;

            UINotification notif = FriendRequest.GetComponent<UINotification>();
            if (notif.RequestQueue != null && notif.RequestQueue.Count > 0)
            {
                notif.NextRequest();
                return;
            }
        }

        if (LevelUp)
        {
            if (LevelUp.activeSelf)
                return;

            // A pending level-up is shown at most once, since ShowLevelUpNotif clears the flag.
            if (mNewLevelUp)
                ShowLevelUpNotif();

            return;
        }

        this.enabled = false;
    }

    private void ShowLevelUpNotif()
    {
        LevelUp.SetActive(true);
        LevelUpAnim.Play("A_UI_RewardOpen");
        Sound.Get.Play(SoundNames.UI_PLAYERLEVELUP);
        mNewLevelUp = false;
    }

    private void CloseLevelUpNotif()
    {
        LevelUp.SetActive(false);
    }  

    private void ShowFriendRequest(Request request)
    {
        UINotification notif = FriendRequest.GetComponent<UINotification>();
        if (notif)
        {
            Sound.Get.Play(SoundNames.UI_INVITEFRIEND);
            notif.AddRequest(request);
        }
    }

    private void CloseFriendRequest()
    {
        UINotification notif = FriendRequest.GetComponent<UINotification>();
        if (notif)
        {
            notif.CloseRequest();
        }
    }
}
