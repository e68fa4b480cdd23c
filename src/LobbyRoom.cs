/*
 * Keeps the lobby players of the current Photon room and the local player's own entry, and raises
 * events when players join, leave or the list changes. AddPlayer and RemovePlayer keep the room's
 * visibility in step with the human count and then raise RoomUpdated. AddPlayer also records new
 * players in the recently played list. When the local master client loses focus, the master role
 * passes to the focused human player with the lowest ping. Lookups by index or view ID, and an
 * ordering by score, serve callers that read Players.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LobbyRoom : MonoBehaviour
{
    public delegate void EventHandler();
    public event EventHandler RoomUpdated;

    public delegate void PlayerEventHandler(LobbyPlayer player);
    public event PlayerEventHandler PlayerJoined;
    public event PlayerEventHandler PlayerLeft;

    private List<LobbyPlayer> mPlayers = new List<LobbyPlayer>();
    public List<LobbyPlayer> Players { get { return mPlayers; } }
    public int AverageMMR { get; set; }

    public LobbyPlayer MyPlayer { get; private set; }

    private static LobbyRoom sInstance;
    public static LobbyRoom Get { get { return sInstance; } }

    /// <summary>
    /// The first instance to wake becomes Get; a later one removes only its own component, not its
    /// GameObject.
    /// </summary>
    private void Awake()
    {
        if (sInstance != null)
        {
            Destroy(this);
            return;
        }

        sInstance = this;
    }

    /// <summary>
    /// Acts only once MyPlayer is set. A master client that loses focus passes hasFocus as false,
    /// so it cannot pick itself as the new master.
    /// </summary>
    private void OnApplicationFocus (bool hasFocus)
    {
        if (MyPlayer != null)
        {
            MyPlayer.HasFocus = hasFocus;
            
            if (!hasFocus && PhotonNetwork.isMasterClient)
                SendMasterClientToBestClient(false);
        }
    }

    /// <summary>
    /// Picks the focused human with the lowest ping. Ties keep the earlier player in list order,
    /// and pings of 99999 or more are never picked. With hasFocus true the local player is also a
    /// candidate, and the switch happens only if the best ping differs from the local ping by more
    /// than 10. Local 80 with best 75 gives 5, so no switch; best 60 gives 20, so the switch
    /// happens. With hasFocus false, any other focused human wins. MyPlayer must be set.
    /// </summary>
    public void SendMasterClientToBestClient(bool hasFocus)
    {
        int lBestPing = 99999;
        LobbyPlayer lTarget = null;

        for (int i = 0; i < mPlayers.Count; i++)
        {
            LobbyPlayer lPlayer = mPlayers[i];

            if (lPlayer.IsIA)
                continue;

            //On ne transfert pas si le joueur perd le focus
            if (!hasFocus && MyPlayer == lPlayer)
                continue;

            if (lPlayer.HasFocus && lPlayer.Ping < lBestPing)
            {
                //On a trouve qqn
                lBestPing = lPlayer.Ping;
                lTarget = lPlayer;
            }
        }

        if (lTarget != null)
        {
            if (!hasFocus || System.Math.Abs(lTarget.Ping - MyPlayer.Ping) > 10)
            {
                //On refresh le ping de tout le monde a 0 pour eviter de transferer dans les deux sens
                MyPlayer.MyPhotonView.RPC("TellPingToOthers", PhotonTargets.All, PhotonNetwork.networkingPeer.RoundTripTime, hasFocus);

                // The Cheats flag blocks only the master change; the ping broadcast above is still
                // sent.
                if (Cheats.Get == null || !Cheats.Get.blockNormalSwitchMC)
                    lTarget.MyPhotonView.RPC("SwitchMasterClient", lTarget.MyPhotonView.owner);
            }
        }
    }

    /// <summary>
    /// Hands the master role to a focused human other than the local player, with no ping test. The
    /// loop does not stop at a match, so the last match in list order wins. MyPlayer must be set.
    /// </summary>
    public void SendMasterClientToAnotherClient()
    {
        LobbyPlayer lTarget = null;

        for (int i = 0; i < mPlayers.Count; i++)
        {
            LobbyPlayer lPlayer = mPlayers[i];

            if (lPlayer.IsIA)
                continue;

            if (MyPlayer == lPlayer)
                continue;

            if (lPlayer.HasFocus)
            {
                lTarget = lPlayer;
            }
        }

        if (lTarget != null)
        {
            MyPlayer.MyPhotonView.RPC("TellPingToOthers", PhotonTargets.All, PhotonNetwork.networkingPeer.RoundTripTime, true);
            lTarget.MyPhotonView.RPC("SwitchMasterClient", lTarget.MyPhotonView.owner);
        }
    }

    /// <summary>
    /// Every player is stored, AI included, but only the locally owned human becomes MyPlayer and
    /// fires PlayerJoined. Adding an AI player leaves visibility unchanged, since CheckIfFull
    /// counts humans only.
    /// </summary>
    public void AddPlayer(LobbyPlayer player)
    {
        mPlayers.Add(player);

        if (player.MyPhotonView.isMine && !player.IsIA)
        {
            MyPlayer = player;

            if (PlayerJoined != null)
                PlayerJoined(player);
        }

        UpdateRecentlyPlayed(player);

        if (!player.IsIA)
            CheckIfFull();

        OnRoomUpdated();
    }

    /// <summary>
    /// Inserts a Friend built from the player at the front of RecentlyPlayed. It skips the local
    /// player, guests, and any user ID already in Friends, RequestFriends or RecentlyPlayed, so no
    /// ID is added twice.
    /// </summary>
    public void UpdateRecentlyPlayed(LobbyPlayer player)
    {
        if (player != PlayerData.Get.MyPlayer
            && !player.IsGuest
            && PlayerData.Get.Friends.Find(x => x.UserId == player.UserId) == null
            && PlayerData.Get.RequestFriends.Find(x => x.UserId == player.UserId) == null
            && PlayerData.Get.RecentlyPlayed.Find(x => x.UserId == player.UserId) == null)
        {
            Friend lFriend = new Friend(player.UserId, player.FacebookId, player.ImageURL, player.Name);
            lFriend.Level = player.Level;
            lFriend.State = FriendState.RecentlyPlayed;
            PlayerData.Get.RecentlyPlayed.Insert(0, lFriend);
        }
    }

    /// <summary>
    /// PlayerLeft is raised for the locally owned player before removal, so listeners still find it
    /// in Players. As in AddPlayer, only human players trigger CheckIfFull.
    /// </summary>
    public void RemovePlayer(LobbyPlayer player)
    {
        //On a ete kick du match, on remonte
        if (player.MyPhotonView.isMine && PlayerLeft != null)
            PlayerLeft(player);

        mPlayers.Remove(player);

        if (!player.IsIA)
            CheckIfFull();

        OnRoomUpdated();
    }

    /// <summary>
    /// Changes only visibility, not IsOpen. With MaxMatchmakingPlayers of 4, three humans keep the
    /// room listed and a fourth hides it from random joins. Outside a room this does nothing.
    /// </summary>
    public void CheckIfFull()
    {
        if (PhotonNetwork.room != null)
        {
            int lHumanPlayers = 0;

            for (int i = 0; i < mPlayers.Count; i++)
            {
                if (!mPlayers[i].IsIA)
                    ++lHumanPlayers;
            }

            bool lWillBePublic = lHumanPlayers < TitleData.Get.MaxMatchmakingPlayers;

            PhotonNetwork.room.IsVisible = lWillBePublic;
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the index is outside the list.
    /// </summary>
    public LobbyPlayer GetPlayer(int index)
    {
        if (index < 0 || index >= mPlayers.Count)
            return null;

        return mPlayers[index];
    }

    /// <summary>
    /// Returns the first player whose PhotonView has this view ID, or null when none has it.
    /// </summary>
    public LobbyPlayer GetPlayerByViewId(int viewId)
    {
        LobbyPlayer lPlayer = null;

        for (int i = 0; i < mPlayers.Count; i++)
        {
            if (mPlayers[i].MyPhotonView.viewID == viewId)
            {
                lPlayer = mPlayers[i];
                break;
            }
        }

        return lPlayer;
    }

    /// <summary>
    /// Uses the same match as GetPlayerByViewId but returns the position, or -1 when there is no
    /// match.
    /// </summary>
    public int GetPlayerIndexByViewId(int viewId)
    {
        for (int i = 0; i < mPlayers.Count; i++)
        {
            if (mPlayers[i].MyPhotonView.viewID == viewId)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Highest score comes first, and equal scores are ordered by earlier JoinedTime. ToList builds
    /// a new list, so a Players reference taken before this call keeps the old order.
    /// </summary>
    public void OrderPlayersByScore()
    {
        mPlayers = mPlayers.OrderByDescending(x => x.Stats.Score).ThenBy(x => x.JoinedTime).ToList();
        OnRoomUpdated();
    }

    private void OnRoomUpdated()
    {
        if (RoomUpdated != null)
            RoomUpdated();
    }
}
