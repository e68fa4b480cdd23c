// Stand-in for Photon Chat (a game's server), only the calls the game makes: an in-process hub where
// every connected ChatClient is a user. Private messages and the statuses of a user's friends are
// queued for the receiver and handed to its listener when it calls Service(), as Photon Chat does.
// Not the maker's code.
using System;
using System.Collections.Generic;
using System.Linq;

public static class ChatUserStatus
{
    public const int Offline = 0, Online = 2, LFG = 5;
}

public class AuthenticationValues
{
    public AuthenticationValues(string userId) { UserId = userId; }
    public string UserId { get; set; }
}

public interface IChatClientListener
{
    void OnConnected();
    void OnDisconnected();
    void OnPrivateMessage(string sender, object message, string channelName);
    void OnStatusUpdate(string user, int status, bool gotMessage, object message);
}

public class ChatClient
{
    static readonly List<ChatClient> sConnected = new List<ChatClient>();

    readonly IChatClientListener mListener;
    readonly Queue<Action> mInbox = new Queue<Action>();
    readonly HashSet<string> mFriends = new HashSet<string>();

    public ChatClient(IChatClientListener listener) { mListener = listener; }

    public string UserId { get; private set; }
    public bool CanChat { get; private set; }
    public int Status { get; private set; } = ChatUserStatus.Offline;

    /// <summary>Every client of the hub, for a test that starts afresh.</summary>
    public static void DisconnectAll() { foreach (ChatClient c in sConnected.ToList()) c.Disconnect(); }

    public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
    {
        if (CanChat || authValues == null || string.IsNullOrEmpty(authValues.UserId)) return false;
        UserId = authValues.UserId;
        sConnected.RemoveAll(c => c.UserId == UserId);
        sConnected.Add(this);
        CanChat = true;
        mInbox.Enqueue(mListener.OnConnected);
        return true;
    }

    public void Disconnect()
    {
        if (!CanChat) return;
        SetOnlineStatus(ChatUserStatus.Offline);
        sConnected.Remove(this);
        CanChat = false;
        mInbox.Enqueue(mListener.OnDisconnected);
    }

    /// <summary>Hands what arrived to the listener.</summary>
    public void Service()
    {
        while (mInbox.Count > 0) mInbox.Dequeue()();
    }

    public bool SetOnlineStatus(int status) { return SetOnlineStatus(status, null); }
    public bool SetOnlineStatus(int status, object message)
    {
        if (!CanChat) return false;
        Status = status;
        foreach (ChatClient c in sConnected.Where(c => c != this && c.mFriends.Contains(UserId)))
            c.mInbox.Enqueue(() => c.mListener.OnStatusUpdate(UserId, status, message != null, message));
        return true;
    }

    /// <summary>Each friend's current status comes back as a status update.</summary>
    public bool AddFriends(string[] friends)
    {
        if (!CanChat || friends == null) return false;
        foreach (string f in friends)
        {
            mFriends.Add(f);
            ChatClient other = sConnected.FirstOrDefault(c => c.UserId == f);
            int status = other == null ? ChatUserStatus.Offline : other.Status;
            mInbox.Enqueue(() => mListener.OnStatusUpdate(f, status, false, null));
        }
        return true;
    }

    public bool RemoveFriends(string[] friends)
    {
        if (!CanChat || friends == null) return false;
        foreach (string f in friends) mFriends.Remove(f);
        return true;
    }

    public bool SendPrivateMessage(string target, object message)
    {
        if (!CanChat || string.IsNullOrEmpty(target)) return false;
        ChatClient other = sConnected.FirstOrDefault(c => c.UserId == target);
        if (other != null)
            other.mInbox.Enqueue(() => other.mListener.OnPrivateMessage(UserId, message, UserId + ":" + target));
        return true;
    }
}
