/*
 * Lists message kinds for party, friend and matchmaking exchanges; values count from zero in
 * declaration order, so reordering changes them.
 */
using UnityEngine;

public enum MessageEnum
{ 
    PartyInvitation,
    AcceptParty,
    DeclineParty,
    LeaveParty,
    NewPlayerInParty,
    CurrentParty,
    LeaderParty,
    NewLeaderParty,
    KickPlayer,
    FriendInvitation,
    AcceptFriend,
    DeleteFriend,
    MatchmakingInvitation,
    AcceptMatchmaking,
    DeclineMatchmaking,
    LaunchMatchmaking,

}
