/*
 * Popup for friend events. NextRequest moves the base queue forward and shows the child panel that
 * matches the request type: friend online, incoming request, or request sent. Update plays the
 * close animation once the delay has passed. Accept and Decline forward to SocialManager, play the
 * same animation and disable the component so the timer stops.
 */
using UnityEngine;


public class UIFriendNotif : UINotification
{
    public GameObject FriendOnline;
    public GameObject FriendRequest;
    public GameObject FriendNewRequestSent;
    public Animator NotificationAnim;
    private GameObject mCurrentGameObject;
    /// <summary>
    /// All three panels start hidden; NextRequest enables one at a time.
    /// </summary>
    void Awake()
    {
        FriendOnline.SetActive(false);
        FriendRequest.SetActive(false);
        FriendNewRequestSent.SetActive(false);

    }

    protected override void Update()
    {
        // Once the delay has passed, the close animation is played again on every frame until the
        // component is disabled.
        mCurrentTimer += Time.deltaTime;
        if (mCurrentTimer >= mDelay && NotificationAnim)
        {
            // Problem when we declin/accept a request but we have notification online
            NotificationAnim.Play("A_UI_NotificationClose");
        }
    }

    public override void NextRequest()
    {
        // The previous request's panel is hidden before the base class moves to the next request.
        if (mCurrentGameObject != null)
        {
            mCurrentGameObject.SetActive(false);
        }
        base.NextRequest();
        if (mCurrentRequest == null)
            return;
        if (mCurrentRequest.RequestType == RequestEnum.FriendOnline)
        {
            mCurrentGameObject = FriendOnline;
        }
        else if (mCurrentRequest.RequestType == RequestEnum.FriendRequest)
        {
            mCurrentGameObject = FriendRequest;
        }
        else if (mCurrentRequest.RequestType == RequestEnum.FriendNewRequestSent)
        {
            mCurrentGameObject = FriendNewRequestSent;
        }
        mCurrentGameObject.SetActive(true);
        // mDelay is reset from Delay for each request shown.
        mDelay = Delay;
        ShowRequest();
    }

    public override void Accept()
    {
        // Accepting goes through RequestFriend by user id, which accepts because the sender is in
        // RequestFriends.
        SocialManager.Get.RequestFriend(mCurrentRequest.UserId, false);
        if (NotificationAnim)
        {
            NotificationAnim.Play("A_UI_NotificationClose");
        }
        // stop updating time
        enabled = false;
    }

    /// <summary>
    /// Removes the request from PlayerData first, then asks SocialManager to decline it without
    /// delete; it does nothing when no request is current.
    /// </summary>
    public override void Decline()
    {
        if (mCurrentRequest != null)
        {
            PlayerData.Get.RequestFriends.RemoveAll(x => x.UserId == mCurrentRequest.UserId);
            SocialManager.Get.DeclineRequestFriend(mCurrentRequest.UserId, false);
            if (NotificationAnim)
            {
                NotificationAnim.Play("A_UI_NotificationClose");
            }
            // stop updating time
            enabled = false;
        }
    }

    /// <summary>
    /// Uses the shown panel's UIInfo when it has one, otherwise falls back to the base refresh.
    /// </summary>
    protected override void Refresh()
    {
        UIInfo info = mCurrentGameObject.GetComponent<UIInfo>();
        if (info != null)
        {
            info.Refresh(mCurrentRequest.PlayerNameWithoutTag, mCurrentRequest.UserId, mCurrentRequest.FacebookId, mCurrentRequest.ImageUrl);
        }
        else
            base.Refresh();
    }
}
