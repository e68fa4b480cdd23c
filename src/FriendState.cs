/// <summary>
///  Represents friend state for UI stuff.
/// </summary>
public enum FriendState
{
    Offline = 0,

    Invisible = 1,

    Online = 2,

    Away = 3,

    DND = 4,

    Grouped = 5,

    Playing = 6,
    /// <summary>
    /// The numbers are fixed, so casts from int depend on this order staying unchanged.
    /// </summary>
    Request = 7,
    RecentlyPlayed = 8,

    /// <summary>
    /// In a room that friends can join; the status message holds room, region, map, mode and team.
    /// </summary>
    ReadyInRoom = 9,
}
