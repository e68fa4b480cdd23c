   /*
    * Keeps one manager that lasts across scenes for friends, the party and party matchmaking. It
    * turns local actions into pipe-separated private chat messages sent through PhotonChat, and
    * into friend requests to PlayFabServer. Incoming chat text reaches MessageHandling, which
    * parses the first field as a MessageEnum name and passes it to the party and friend handlers,
    * several of which first check that the sender is already in Party. The shared Party list,
    * together with Leader, IsRequestMatchmaking and each member's IsGrouped and IsReady flags,
    * tracks invitations, membership and ready checks. Friend lists live in PlayerData, and the
    * friends panel is refreshed after most changes.
    */
   using System.Collections.Generic;
   using UnityEngine;
   
   using System;


/// <summary>
/// Singleton MonoBehaviour: the first instance survives scene loads, and any later copy removes its
/// own GameObject in Awake.
/// </summary>
public class SocialManager : MonoBehaviour
   {
       public UIFriendsPanel FriendsPanel;
   
       /// <summary>
       /// Set by the first Awake; Get returns it, so Get is null before that.
       /// </summary>
       private static SocialManager sInstance;
   
       private void Awake()
       {
           if (sInstance != null)
           {
               // A later instance destroys itself and returns before touching any state, so the
               // first instance keeps its Party, Leader and event subscription.
               Destroy(gameObject);
               return;
           }
           sInstance = this;
   
           DontDestroyOnLoad(gameObject);
           Leader = false;
           // An empty Party means no party; several handlers treat a count of one as a party to
           // dissolve.
           Party = new List<Friend>();
       }
   
       private void Start()
       {
           // Server friend-request results arrive through this event; OnDestroy removes the same
           // handler.
           PlayFabServer.Get.RequestFriends += Server_Get_RequestFriends;
           SetNumberOnline();
       }
   
       private void OnDestroy()
       {
           PlayFabServer.Get.RequestFriends -= Server_Get_RequestFriends;
       }
   
       public static SocialManager Get
       {
           get { return sInstance; }
       }
   
       /// <summary>
       /// Holds the local player's own entry plus the other members; invitees are listed with
       /// IsGrouped false until they accept.
       /// </summary>
       public List<Friend> Party { get; set; }
   
       /// <summary>
       /// True while the local player leads; it gates invites and decides which branch
       /// PlayerJoinParty takes.
       /// </summary>
       public bool Leader { get; set; }
   
       #region Friends
   
       /// <summary>
       /// Adds a friend by nickname when isString is true, or by user id otherwise. If that player
       /// already sent us a request, the request is accepted at once through the server. Otherwise
       /// a new request goes out, unless one to the same player is already pending in
       /// AlreadyRequestFriends. Guests only get the error text.
       /// </summary>
       public void RequestFriend(string playerId, bool isString)
       {
           if (PlayerData.Get.IsGuest)
           {
               RequestFriendError("Can't add friend when guest");
               return;
           }
           Friend friendRequest = null;
           if (isString)
           { // manual invite
               friendRequest = PlayerData.Get.RequestFriends.Find(x => x.Nickname == playerId);
           }
           else
           { // invite from add friend button
               friendRequest = PlayerData.Get.RequestFriends.Find(x => x.UserId == playerId);
           }
           if (friendRequest != null)
           {
   
               // Any RecentlyPlayed entry whose UserId equals playerId is removed before the
               // accept request is sent.
               Friend recentPlay = PlayerData.Get.RecentlyPlayed.Find(x => x.UserId == playerId);
               if (recentPlay != null)
               {
                   PlayerData.Get.RecentlyPlayed.Remove(recentPlay);
               }
               // The accept uses the stored request's UserId, so a lookup by nickname still sends
               // a user id to the server.
               PlayFabServer.Get.AcceptFriend(PlayerData.Get.UserId, friendRequest.UserId);
           }
           else
           {
   
               if (isString)
               {
                   friendRequest = PlayerData.Get.AlreadyRequestFriends.Find(x => x.Nickname == playerId);
               }
               else
               {
                   friendRequest = PlayerData.Get.AlreadyRequestFriends.Find(x => x.UserId == playerId);
               }
               // A request already pending to this player means nothing more is sent; otherwise
               // playerId and isString go to the server unchanged.
               if (friendRequest == null)
               {
                   PlayFabServer.Get.AddFriend(PlayerData.Get.UserId, playerId, isString);
               }
           }
   
       }
   
       /// <summary>
       /// The panel is refreshed before the server is asked to decline, so it shows the local lists
       /// as they stand at that moment; the delete flag is passed through unchanged.
       /// </summary>
       public void DeclineRequestFriend(string playerId, bool delete)
       {
           FriendsPanel.Refresh();
           PlayFabServer.Get.DeclineRequestFriend(playerId, delete);
       }
   
       /// <summary>
       /// Invites a friend only when there is no party yet, or when the local player leads and
       /// Party holds fewer than TitleData.Get.MaxRoomPlayers entries. For example, with a maximum
       /// of 4, a leader with 3 entries may invite but one with 4 may not. The invitee counts
       /// toward that limit before accepting.
       /// </summary>
       public void InviteFriends(Friend friend)
       {
           if (Party.Count == 0 || (Party.Count < TitleData.Get.MaxRoomPlayers && Leader))
           {
               // The message is PartyInvitation|CustomId|ImageURL|Name; the receiver's
               // MessageHandling reads data[1..3] for the party request notice.
               PhotonChat.Get.SendPrivateMessage(friend.UserId, MessageEnum.PartyInvitation + "|" + PlayerData.Get.CustomId + "|" + PlayerData.Get.MyUserData.ImageURL + "|" + PlayerData.Get.Name );
   
               // Starting a party puts the local player in first, already grouped, and makes them
               // leader.
               if (Party.Count == 0)
               {
                   Friend f = new Friend(PlayerData.Get.UserId, PlayerData.Get.CustomId, PlayerData.Get.MyUserData.ImageURL, PlayerData.Get.Name);
                   f.IsGrouped = true;
                   Party.Add(f);
                   Leader = true;
               }
               // The invitee is listed at once but stays ungrouped until their AcceptParty reply
               // reaches PlayerJoinParty; RequestForMatchmaking refuses to start while any member
               // is ungrouped.
               friend.IsGrouped = false;
               Party.Add(friend);
               PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.LFG);
               // Changing the party clears any pending ready-check flag.
               IsRequestMatchmaking = false;
           }
       }
   
       /// <summary>
       /// Removes the player who declined. If only one entry remains, the party is dissolved and
       /// the chat status goes back to Online.
       /// </summary>
       public void PlayerDeclineParty(string userId)
       {
           Party.RemoveAll(x => x.UserId == userId);
   
           if (Party.Count == 1)
           {
               Leader = false;
               Party.Clear();
               PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.Online);
           }
       }
   
       /// <summary>
       /// Tells every other member that this player is leaving, then empties the party. When
       /// leaving as leader, only the first other member in list order is sent LeaderParty before
       /// LeaveParty, because Leader is cleared after that first send; the remaining members get
       /// LeaveParty only.
       /// </summary>
       public void LeaveParty()
       {
           List<string> ids = new List<string>();
   
           for (int i = 0; i < Party.Count; i++)
           {
               if (Party[i].UserId != PlayerData.Get.UserId)
               {
                   if (Leader)
                   { // send message to new leader
                       Leader = false;
                       PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.LeaderParty);
                       PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.LeaveParty);
                   }
                   else
                   {
                       PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.LeaveParty);
                   }
                   ids.Add(Party[i].UserId);
               }
           }
           // Every id that was told to leave is dropped from chat tracking in one call before the
           // local list is cleared.
           PhotonChat.Get.RemoveFriendList(ids);
           Party.Clear();
   
           if (FriendsPanel)
           {
               FriendsPanel.Refresh();
           }
           PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.Online);
       }
       /// <summary>
       /// Removes one member and stops tracking them in chat. If one entry is left, the party
       /// dissolves and the status returns to Online.
       /// </summary>
       public void PlayerLeaveParty(string playerId)
       {
           Party.RemoveAll(x => x.UserId == playerId);
           PhotonChat.Get.RemoveFriend(playerId);
   
           if (Party.Count == 1)
           {
               Party.Clear();
               Leader = false;
               PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.Online);
           }
   
           if (FriendsPanel)
           {
               FriendsPanel.Refresh();
           }
           // Any pending ready wait is closed, because a member has gone.
           NotificationManager.Get.CloseCurrentNotif(RequestEnum.MatchmakingWaiting);
       }
   
       /// <summary>
       /// As leader: announces the new player to each other member, sends the new player a
       /// CurrentParty list, starts tracking them in chat and marks their entry grouped. As a
       /// non-leader: adds the player as grouped unless there is no party or they are already
       /// listed.
       /// </summary>
       public void PlayerJoinParty(string playerId, string facebookId, string imageUrl, string nickname)
       {
           if (Leader)
           {
               string message;
   
               // Send all party member the new player ID
               foreach (Friend friend in Party)
               {
                   if (friend.UserId != PlayerData.Get.UserId && friend.UserId != playerId)
                   {
                       // The message is NewPlayerInParty|playerId|facebookId|imageUrl|nickname;
                       // receivers read data[1..4] and call PlayerJoinParty with them. Members who
                       // are still only invited receive it too.
                       message = MessageEnum.NewPlayerInParty + "|" + playerId + '|' + facebookId + '|' + imageUrl + '|' + nickname ;
   
                       PhotonChat.Get.SendPrivateMessage(friend.UserId, message);
                   }
               }
               // Each grouped member other than the local player and the joiner is appended as
               // |userId:facebookId:nickname, for example CurrentParty|u2:f2:Ann. The leader is
               // left out because the joiner already added the leader in AcceptToJoinParty.
               message = MessageEnum.CurrentParty.ToString();
   
               foreach (Friend friend in Party)
               {
                   if (friend.UserId != PlayerData.Get.UserId && friend.UserId != playerId && friend.IsGrouped)
                   {
                       message += '|' + friend.UserId + ':' + friend.FacebookId + ':' + friend.Nickname;
                   }
               }
               PhotonChat.Get.SendPrivateMessage(playerId, message);
   
               // The joiner is added to chat tracking so their status updates reach
               // SetFriendState.
               PhotonChat.Get.ChatClient.AddFriends(new string[] { playerId });
   
               // The joiner's entry was added ungrouped by InviteFriends and becomes grouped here.
               Friend friend2 = Party.Find(x => x.UserId == playerId);
               friend2.IsGrouped = true;
           }
           else
           {
               // A non-leader with no party ignores the announcement.
               if (Party.Count == 0)
               {
                   return;
               }
   
               // Check if player is already in party
               Friend friend = Party.Find(x => x.UserId == playerId);
               if (friend != null)
               {
                   return;
               }
               Friend friend2 = new Friend(playerId, facebookId, imageUrl, nickname);
               friend2.IsGrouped = true;
               Party.Add(friend2);
               // Members added this way are also tracked in chat, as the leader does for each
               // joiner.
               PhotonChat.Get.ChatClient.AddFriends(new string[] { playerId });
           }
           if (FriendsPanel)
           {
               FriendsPanel.Refresh();
           }
       }
       /// <summary>
       /// Joins a party after accepting an invite. It adds the local player and the leader, both
       /// grouped, with the leader's entry flagged Leader, then replies with AcceptParty. It does
       /// nothing if the leader is already in Party.
       /// </summary>
       public void AcceptToJoinParty(string leaderId, string facebookId, string imageUrl, string nickname)
       {
   
           // CHeck if already nobody invite you
           if (Party != null && Party.Find(x => x.UserId == leaderId) != null)
           {
               return;
           }
   
           Friend me = new Friend(PlayerData.Get.UserId, PlayerData.Get.CustomId, PlayerData.Get.MyUserData.ImageURL, PlayerData.Get.Name);
           me.IsGrouped = true;
           Party.Add(me);
           Friend leader = new Friend(leaderId, facebookId, imageUrl, nickname);
           leader.IsGrouped = true;
           leader.Leader = true;
           Party.Add(leader);
           Leader = false;
   
           PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.LFG);
           // The reply matches the invitation format, AcceptParty|CustomId|ImageURL|Name, which
           // the leader reads as data[1..3].
           PhotonChat.Get.SendPrivateMessage(leaderId, MessageEnum.AcceptParty + "|" + PlayerData.Get.CustomId + "|" + PlayerData.Get.MyUserData.ImageURL + "|" + PlayerData.Get.Name);
           IsRequestMatchmaking = false;
       }
   
       /// <summary>
       /// Only the inviter is told; local state is untouched because nothing is added before
       /// acceptance.
       /// </summary>
       public void DeclineToJoinParty(string leaderId)
       {
           PhotonChat.Get.SendPrivateMessage(leaderId, MessageEnum.DeclineParty);
       }
   
       #endregion
       #region Matchmaking
   
       /// <summary>
       /// Starts a ready check, and refuses while any member is still only invited (ungrouped).
       /// Otherwise it marks the local player ready and everyone else not ready, sends each other
       /// member MatchmakingInvitation and shows the waiting notice. With an empty Party it still
       /// sets the flag and shows the notice.
       /// </summary>
       public void RequestForMatchmaking()
       {
           foreach (Friend friend in Party)
           {
               if (!friend.IsGrouped)
               {
                   return;
               }
           }
   
           IsRequestMatchmaking = true;
           for (int i = 0; i < Party.Count; ++i)
           {
               if (Party[i].UserId != PlayerData.Get.UserId)
               {
                   Party[i].IsReady = false;
                   PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.MatchmakingInvitation);
               }
               else
               {
                   Party[i].IsReady = true;
               }
           }
           // The waiting notice stays open until LaunchMatchmaking, DeclineMatchmaking, a leader
           // change or a member leaving closes it.
           NotificationManager.Get.AddNotif(RequestEnum.MatchmakingWaiting, string.Empty, string.Empty, string.Empty, string.Empty);
       }
   
       /// <summary>
       /// Answers a ready check by sending AcceptMatchmaking to every other member and marking the
       /// local entry ready; each receiver then sets this player's IsReady.
       /// </summary>
       public void AcceptMatchmaking()
       {
           for (int i = 0; i < Party.Count; ++i)
           {
               if (Party[i].UserId != PlayerData.Get.UserId)
               {
                   PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.AcceptMatchmaking);
               }
               else
               {
                   Party[i].IsReady = true;
               }
           }
           NotificationManager.Get.AddNotif(RequestEnum.MatchmakingWaiting, string.Empty, string.Empty, string.Empty, string.Empty);
       }
   
       /// <summary>
       /// Declines a ready check: every other member is told, and each receiver resets all ready
       /// flags and shows a MatchmakingCanceled notice naming this player.
       /// </summary>
       public void DeclineMatchmaking()
       {
           for (int i = 0; i < Party.Count; ++i)
           {
               if (Party[i].UserId != PlayerData.Get.UserId)
               {
                   PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.DeclineMatchmaking);
               }
               else
               {
                   Party[i].IsReady = false;
               }
           }
           IsRequestMatchmaking = false;
           // The local waiting notice is closed right away, without waiting for replies.
           NotificationManager.Get.CloseCurrentNotif(RequestEnum.MatchmakingWaiting);
       }
   
       /// <summary>
       /// Set while a ready check is in progress locally; NewMatchmakingRequest accepts a new
       /// invitation at once when it is set.
       /// </summary>
       public bool IsRequestMatchmaking { get; set; }
   
       /// <summary>
       /// Ends the ready check locally: it clears the flag, closes the waiting notice, resets every
       /// member's IsReady, and plays the switch animation if the 3D UI camera exists.
       /// </summary>
       public void LaunchMatchmaking()
       {
           IsRequestMatchmaking = false;
           NotificationManager.Get.CloseCurrentNotif(RequestEnum.MatchmakingWaiting);
           foreach (var friend in Party)
           {
               friend.IsReady = false;
           }
           if (MenuManager.Get.UI3DCamera)
           {
               MenuManager.Get.UI3DCamera.Play("A_SwitchToMatchmaking");
           }
       }
   
       /// <summary>
       /// Sends LaunchMatchmaking|roomName to each member other than the local player.
       /// </summary>
       public void JoinMatchmaking(string roomName)
       {
           // Send message to all party member
           foreach (Friend f in Party)
           {
               if (f.UserId != PlayerData.Get.UserId)
               {
                   PhotonChat.Get.SendPrivateMessage(f.UserId, MessageEnum.LaunchMatchmaking + "|" + roomName);
               }
           }
       }
       #endregion
       /// <summary>
       /// Sends KickPlayer|playerId to every other remaining member and to the kicked player, then
       /// removes the kicked player locally. Members who get another id drop that member, while the
       /// kicked player sees their own id and clears their whole party.
       /// </summary>
       public void KickPlayer(string playerId)
       {
           for (int i = 0; i < Party.Count; ++i)
           {
               if (Party[i].UserId != PlayerData.Get.UserId && Party[i].UserId != playerId)
               {
                   PhotonChat.Get.SendPrivateMessage(Party[i].UserId, MessageEnum.KickPlayer + "|" + playerId);
               }
           }
           PhotonChat.Get.SendPrivateMessage(playerId, MessageEnum.KickPlayer + "|" + playerId);
           PlayerLeaveParty(playerId);
       }
       /// <summary>
       /// Handles the leader's CurrentParty list. Entries from index 1 are
       /// userId:facebookId:nickname, split with a limit of 3 so the nickname keeps any colons; ids
       /// not yet in Party are added as grouped members with an empty image URL. For example,
       /// u7:fb7:Max:Two gives id u7, Facebook id fb7 and nickname Max:Two.
       /// </summary>
       public void UpdateParty(string[] playerIds)
       {
           List<string> friendIds = new List<string>();
   
           // first is player requested => Start at 1
           for (int i = 1; i < playerIds.Length; i++)
           {
               string[] player = playerIds[i].Split(new[] { ':' }, 3);
               if (Party.Find(x => x.UserId == player[0]) == null)
               {
   
                   Friend newMember = new Friend(player[0], player[1], string.Empty, player[2]);
                   newMember.IsGrouped = true;
                   friendIds.Add(player[0]);
                   Party.Add(newMember);
               }
           }
           // All new ids are added to chat tracking in one call.
           PhotonChat.Get.ChatClient.AddFriends(friendIds.ToArray());
       }
   
       /// <summary>
       /// Handles one incoming private message. It splits the text on '|' and parses the first
       /// field as a MessageEnum name; text with no '|' is parsed whole, such as a bare LeaveParty.
       /// The field positions used below follow the message formats built by the senders in this
       /// class.
       /// </summary>
       public void MessageHandling(string sender, string message)
       {
           string[] data = message.Split('|');
           MessageEnum messageType;
           if (data.Length > 1)
           {
               messageType = (MessageEnum)Enum.Parse(typeof(MessageEnum), data[0]);
           }
           else
           {
               messageType = (MessageEnum)Enum.Parse(typeof(MessageEnum), message);
           }
           switch (messageType)
           {
               case MessageEnum.PartyInvitation:
                   NotificationManager.Get.AddNotif(RequestEnum.PartyRequest, sender, data[1], data[2], data[3]);
                   break;
               case MessageEnum.FriendInvitation:
                   NewRequestFriend(data);
                   break;
               case MessageEnum.AcceptFriend:
                   NewFriend(data);
                   break;
               case MessageEnum.DeleteFriend:
                   DeleteFriend(data[1]);
                   break;
               case MessageEnum.AcceptParty:
                   // AcceptParty is only honoured from someone already listed, which means an
                   // invitee added by InviteFriends.
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   PlayerJoinParty(sender, data[1], data[2], data[3]);
                   break;
               case MessageEnum.DeclineParty:
   
                   PlayerDeclineParty(sender);
                   break;
               case MessageEnum.LeaveParty:
   
                   PlayerLeaveParty(sender);
                   break;
               case MessageEnum.NewPlayerInParty:
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   // This is a join forwarded by the leader: the new player's details are
                   // data[1..4], not the sender's.
                   PlayerJoinParty(data[1], data[2], data[3], data[4]);
                   break;
               case MessageEnum.CurrentParty:
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   UpdateParty(data);
                   break;
               // The sender handed over leadership. The local player becomes leader, marks their
               // own entry grouped, sends NewLeaderParty to every other listed member and drops
               // any pending ready wait.
               case MessageEnum.LeaderParty:
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   //The leader left => I'm New Leader
                   Leader = true;
                   Friend me = Party.Find(x => x.UserId == PlayerData.Get.UserId);
                   if (me != null)
                   {
                       me.IsGrouped = true;
                   }
   
                   // Send new Leader to all members
                   foreach (Friend friend in Party)
                   {
                       if (friend.UserId != PlayerData.Get.UserId)
                       {
                           PhotonChat.Get.SendPrivateMessage(friend.UserId, MessageEnum.NewLeaderParty);
   
                       }
                   }
                   NotificationManager.Get.CloseCurrentNotif(RequestEnum.MatchmakingWaiting);
                   break;
               // Marks the sender's entry as leader; there is no membership check, and an unlisted
               // sender only closes the waiting notice.
               case MessageEnum.NewLeaderParty:
                   // find leader
                   Friend leader = Party.Find(x => x.UserId == sender);
                   if (leader != null)
                   {
                       leader.Leader = true;
                   }
                   NotificationManager.Get.CloseCurrentNotif(RequestEnum.MatchmakingWaiting);
                   break;
               case MessageEnum.KickPlayer:
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   // data[1] is the kicked player's id.
                   if (data[1] != PlayerData.Get.UserId)
                   {
                       PlayerLeaveParty(data[1]);
                   }
                   else
                   { // that mean me !
                       // Every listed id, including the local player's own, is removed from chat
                       // tracking before the party is cleared.
                       List<string> partyIds = new List<string>();
                       foreach (Friend friend in Party)
                       {
                           partyIds.Add(friend.UserId);
                       }
                       PhotonChat.Get.RemoveFriendList(partyIds);
                       Party.Clear();
                       PhotonChat.Get.ChatClient.SetOnlineStatus(ChatUserStatus.Online);
                       if (FriendsPanel)
                       {
                           FriendsPanel.Refresh();
                       }
                   }
                   break;
               // There is no membership check here; NewMatchmakingRequest handles the case where
               // the local player is not in Party.
               case MessageEnum.MatchmakingInvitation:
                   NewMatchmakingRequest(sender);
                   break;
               case MessageEnum.AcceptMatchmaking:
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   // The membership check just passed with the same match, so this lookup finds an
                   // entry.
                   Friend p = Party.Find(x => x.UserId == sender);
                   p.IsReady = true;
                   break;
               case MessageEnum.DeclineMatchmaking:
                   if (!IsPartyMember(sender))
                   {
                       break;
                   }
                   // Closes the wait, shows which member declined and resets every member's ready
                   // flag, so a new check starts clean.
                   NotificationManager.Get.CloseCurrentNotif(RequestEnum.MatchmakingWaiting);
                   Friend decline = Party.Find(x => x.UserId == sender);
                   NotificationManager.Get.AddNotif(RequestEnum.MatchmakingCanceled, decline.UserId, decline.FacebookId, decline.ImageURL, decline.Nickname);
                   foreach (var f in Party)
                   {
                       f.IsReady = false;
                   }
                   IsRequestMatchmaking = false;
                   break;
           }
       }
   
       private bool IsPartyMember(string userId)
       {
           return Party.Find(x => x.UserId == userId) != null;
       }
   
       /// <summary>
       /// Applies a chat status update to a friend, casting status straight to FriendState. An id
       /// found only among incoming requests is removed from chat tracking instead, and an unknown
       /// id is ignored.
       /// </summary>
       public void SetFriendState(string friendId, int status, string message = "")
       {
           Friend friend = PlayerData.Get.Friends.Find(x => x.UserId == friendId);
           if (friend == null)
           {
               friend = PlayerData.Get.RequestFriends.Find(x => x.UserId == friendId);
               if (friend != null)
               {
                   PhotonChat.Get.ChatClient.RemoveFriends(new string[] { friend.UserId });
               }
               return;
           }
           FriendState previousState = friend.State;
           friend.State = (FriendState)status;
   
           // Only a change from Offline to Online raises the FriendOnline notice, and only once
           // the panel has initialized.
           if (friend.State == FriendState.Online && previousState == FriendState.Offline)
           {
               if (FriendsPanel && FriendsPanel.Initialized)
               {
                   NotificationManager.Get.AddNotif(RequestEnum.FriendOnline, friend.UserId, friend.FacebookId, friend.ImageURL, friend.Nickname);
               }
           }
           // A friend who goes offline is removed from the party through PlayerLeaveParty, which
           // may dissolve it.
           if (status == (int)FriendState.Offline)
           { // remove friend from party
               Friend f = Party.Find(x => x.UserId == friendId);
               if (f != null)
               {
                   PlayerLeaveParty(friendId);
               }
           }
           // For ReadyInRoom, message carries room|region|sceneIndex|mode|team. The region must be
           // a CloudRegionCode name and the last three fields integers.
           if (status == (int)FriendState.ReadyInRoom)
           { // room name
               string[] roomInfo = message.Split('|');
               friend.RoomName = roomInfo[0];
               friend.Region = (CloudRegionCode)Enum.Parse(typeof(CloudRegionCode), roomInfo[1]);
               friend.SceneIndex = int.Parse(roomInfo[2]);
               friend.Mode = int.Parse(roomInfo[3]);
               friend.Team = int.Parse(roomInfo[4]);
           }
           SetNumberOnline();
           if (FriendsPanel)
           {
               FriendsPanel.Refresh();
   
           }
       }
   
       /// <summary>
       /// Asks chat to refresh the status of every id in PlayerData.Friends; with no friends,
       /// nothing is sent.
       /// </summary>
       public void RefreshFriendsState()
       {
           List<string> userIds = new List<string>();
           foreach (var f in PlayerData.Get.Friends)
           {
               userIds.Add(f.UserId);
           }
           if (userIds.Count > 0)
           {
               PhotonChat.Get.RefreshFriendList(userIds);
           }
   
       }
   
       /// <summary>
       /// Shows the error in red in the add-friend input field, if that field is assigned.
       /// </summary>
       public void RequestFriendError(string error)
       {
           if (FriendsPanel.NewFriendName)
           {
               FriendsPanel.NewFriendName.text = error;
               FriendsPanel.NewFriendName.textComponent.color = Color.red;
           }
       }
   
       public void SetNumberOnline()
       {
           if (MenuManager.Get != null)
           {
           }
       }
   
   
       /// <summary>
       /// Adds a friend only once. It clears any pending outgoing request for the same id, appends
       /// to Friends only if the id is absent, then refreshes chat status and the panel.
       /// </summary>
       public void NewFriend(Friend friend)
       {
           PlayerData.Get.AlreadyRequestFriends.RemoveAll(x => x.UserId == friend.UserId);
           if (PlayerData.Get.Friends.Find(x => x.UserId == friend.UserId) == null)
           {
               PlayerData.Get.Friends.Add(friend);
           }
           RefreshFriendsState();
           if (FriendsPanel)
           {
               FriendsPanel.Refresh();
           }
           SetNumberOnline();
       }
   
       #region Server_Responses
       /// <summary>
       /// Server send me new request friend OR if friend request is already sent i'm accepting it directly
       /// </summary>
       private void Server_Get_RequestFriends(Friend friend)
       {
           // The payload is userId|customId|imageURL|name|level; after the type prefix is added,
           // the receiver's NewRequestFriend or NewFriend reads data[1..5], parsing data[5] as an
           // int level.
           string message = PlayerData.Get.UserId;
           message += '|' + PlayerData.Get.CustomId;
           message += '|' + PlayerData.Get.MyUserData.ImageURL;
           message += '|' + PlayerData.Get.Name;
           message += "|" + PlayerData.Get.StatsData.Level;
   
           if (PlayerData.Get.RequestFriends.Find(x => x.UserId == friend.UserId) != null)
           { // Accept Friend => There was a request friend from him before
               message = MessageEnum.AcceptFriend + "|" + message;
               PhotonChat.Get.SendPrivateMessage(friend.UserId, message);
               PlayerData.Get.RequestFriends.RemoveAll(x => x.UserId == friend.UserId);
               // The new friend starts Offline; RefreshFriendsState then asks chat for their
               // current status.
               friend.State = FriendState.Offline;
               PlayerData.Get.Friends.Add(friend);
               // When no incoming requests remain, the panel switches to its friends toggle.
               if (PlayerData.Get.RequestFriends == null || PlayerData.Get.RequestFriends.Count == 0)
               {
                   FriendsPanel.FriendsToggle.isOn = true;
               }
               SetNumberOnline();
               RefreshFriendsState();
           }
           //  OR add it in already request to know i've already send a friend request for this player
           else
           {
               // This is recorded so that RequestFriend won't send a second request to the same
               // player.
               PlayerData.Get.AlreadyRequestFriends.Add(friend);
               message = MessageEnum.FriendInvitation + "|" + message;
               if (NotificationManager.Get != null)
               {
                   NotificationManager.Get.AddNotif(RequestEnum.FriendNewRequestSent, string.Empty, string.Empty, string.Empty, string.Empty);
               }
               // send message to friend
               PhotonChat.Get.SendPrivateMessage(friend.UserId, message);
           }
           FriendsPanel.Refresh();
       }
   
       /// <summary>
       /// Stores an incoming FriendInvitation as a friend in Request state, unless that id already
       /// has a request. Removing the id from AlreadyRequestFriends means a later RequestFriend for
       /// this player accepts the request instead of sending a new one.
       /// </summary>
       private void NewRequestFriend(string[] data)
       {
           // Check if player hasn't request already
           if (PlayerData.Get.RequestFriends.Find(x => x.UserId == data[1]) != null)
           {
               return;
           }
           Friend friend;
           PlayerData.Get.RecentlyPlayed.RemoveAll(x => x.UserId == data[1]);
           PlayerData.Get.AlreadyRequestFriends.RemoveAll(x => x.UserId == data[1]);
           if (NotificationManager.Get != null)
           {
               NotificationManager.Get.AddNotif(RequestEnum.FriendRequest, data[1], data[2], data[3], data[4]);
           }
           friend = new Friend(data[1], data[2], data[3], data[4]);
           friend.Level = int.Parse(data[5]);
           friend.State = FriendState.Request;
           PlayerData.Get.RequestFriends.Add(friend);
   
           if (FriendsPanel && FriendsPanel.gameObject.activeSelf)
           {
               FriendsPanel.Refresh();
           }
           SetNumberOnline();
       }
   
       /// <summary>
       /// Handles AcceptFriend: builds the friend from data[1..4] with the level from data[5],
       /// starting Offline, and passes it to NewFriend.
       /// </summary>
       private void NewFriend(string[] data)
       {
           Friend f = new Friend(data[1], data[2], data[3], data[4]);
           f.Level = int.Parse(data[5]);
           f.State = FriendState.Offline;
           NewFriend(f);
       }
   
       /// <summary>
       /// Removes the friend locally and from chat tracking, and also drops any pending outgoing
       /// request to that id.
       /// </summary>
       private void DeleteFriend(string id)
       {
           PlayerData.Get.Friends.RemoveAll(x => x.UserId == id);
           PhotonChat.Get.RemoveFriend(id);
           SetNumberOnline();
           if (FriendsPanel)
           {
               FriendsPanel.Refresh();
           }
           PlayerData.Get.AlreadyRequestFriends.RemoveAll(x => x.UserId == id);
       }
   
       #endregion
   
       /// <summary>
       /// Answers a ready-check invitation. If the local player is listed and is already in a check
       /// or already ready, it accepts at once. Otherwise it resets every member's ready flag,
       /// marks the sender ready, shows a MatchmakingRequest notice for the sender if listed, and
       /// sets IsRequestMatchmaking.
       /// </summary>
       private void NewMatchmakingRequest(string senderId)
       {
           Friend me = Party.Find(x => x.UserId == PlayerData.Get.UserId);
           if (me != null)
           {
               if (IsRequestMatchmaking || me.IsReady)
               {
                   PhotonChat.Get.SendPrivateMessage(senderId, MessageEnum.AcceptMatchmaking);
                   return;
               }
           }
           foreach (Friend f in Party)
           {
               f.IsReady = false;
               // wait for matchmaking confirmation
               if (f.UserId == senderId)
               {
                   f.IsReady = true;
                   NotificationManager.Get.AddNotif(RequestEnum.MatchmakingRequest, f.UserId, f.FacebookId, f.ImageURL, f.Nickname);
               }
   
           }
           IsRequestMatchmaking = true;
   
       }
       /// <summary>
       /// Counts entries whose State is not Offline, so the Request and ReadyInRoom states count
       /// too; a null list gives 0. For example, Online, Offline, Request gives 2.
       /// </summary>
       public int NumberOnlineFriend(List<Friend> friends)
       {
           int count = 0;
           if (friends == null)
           {
               return 0;
           }
           for (int i = 0; i < friends.Count; i++)
           {
               if (friends[i].State != FriendState.Offline)
               {
                   count++;
               }
           }
           return count;
       }
   
       /// <summary>
       /// Calls GetTagFriend once for each entry in AlreadyRequestFriends.
       /// </summary>
       public void UpdateRequestFriend()
       {
           foreach (Friend f in PlayerData.Get.AlreadyRequestFriends)
           {
               PlayFabServer.Get.GetTagFriend(f.UserId);
           }
       }
   }
