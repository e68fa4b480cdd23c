/*
 * Keeps one Photon Chat client for the whole run and reconnects it each time PlayerData reports a
 * login, authenticating with the player's user id. Update pumps the client every frame, and the
 * listener callbacks pass incoming private messages and friends' status changes on to
 * SocialManager when one exists.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton connecting the player to Photon Chat once logged in: private messages
/// and friends' statuses go to SocialManager.
/// </summary>
public class PhotonChat : MonoBehaviour, IChatClientListener
{
    public string AppId = "chat";

    public ChatClient ChatClient { get; private set; }

    private static PhotonChat sInstance;
    public static PhotonChat Get
    {
        get { return sInstance; }
    }

    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(gameObject);
            return;
        }

        sInstance = this;
        DontDestroyOnLoad(gameObject);
        ChatClient = new ChatClient(this);
    }

    private void Start()
    {
        // Start runs after every Awake, so PlayerData.Get is expected to be set by then; each
        // later login reconnects through Connect.
        PlayerData.Get.PlayerLogged += Connect;
    }

    private void OnDestroy()
    {
        // Only the instance held as the singleton disconnects and unsubscribes.
        if (sInstance == this)
        {
            ChatClient.Disconnect();
            PlayerData.Get.PlayerLogged -= Connect;
        }
    }

    void Connect()
    {
        // Disconnecting first drops any session from an earlier login, so the new user id is the
        // one authenticated.
        ChatClient.Disconnect();
        ChatClient.Connect(AppId, PlayerData.Get.Version, new AuthenticationValues(PlayerData.Get.UserId));
    }

    private void Update()
    {
        // The chat client sends, receives and raises these listener callbacks only when Service is
        // called.
        ChatClient.Service();
    }

    public void SendPrivateMessage(string userId, object message)
    {
        ChatClient.SendPrivateMessage(userId, message.ToString());
    }

    /// <summary>
    /// Follows the statuses of these users.
    /// </summary>
    public void RefreshFriendList(List<string> userIds)
    {
        ChatClient.AddFriends(userIds.ToArray());
    }

    public void RemoveFriend(string userId)
    {
        ChatClient.RemoveFriends(new string[] { userId });
    }

    public void RemoveFriendList(List<string> userIds)
    {
        ChatClient.RemoveFriends(userIds.ToArray());
    }

    public void OnConnected()
    {
        ChatClient.SetOnlineStatus(ChatUserStatus.Online);
        if (SocialManager.Get != null)
        {
            SocialManager.Get.RefreshFriendsState();
        }
    }

    public void OnDisconnected()
    {
    }

    public void OnPrivateMessage(string sender, object message, string channelName)
    {
        if (SocialManager.Get != null)
        {
            SocialManager.Get.MessageHandling(sender, message.ToString());
        }
    }

    public void OnStatusUpdate(string user, int status, bool gotMessage, object message)
    {
        if (SocialManager.Get != null)
        {
            // The status text is passed only when the update carries a non-null message, otherwise
            // an empty string.
            SocialManager.Get.SetFriendState(user, status, gotMessage && message != null ? message.ToString() : string.Empty);
        }
    }
}
