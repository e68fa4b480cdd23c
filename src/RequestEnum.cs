/// <summary>
/// Enumerates request and notification kinds: friends, party, matchmaking states, level-up and
/// daily reward.
/// </summary>
public enum RequestEnum
{
    FriendRequest,
    FriendOnline,
    FriendNewRequestSent,
    PartyRequest,
    MatchmakingRequest,
    MatchmakingWaiting,
    MatchmakingCanceled,
    LevelUp,
    DailyReward
}
