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
    Request = 7,
    RecentlyPlayed = 8,
}
