/// <summary>
/// Holds a leaderboard identifier as a compile-time string constant.
/// </summary>
public static class GPGSIds
{
    public const string leaderboard_dfgfdg = "YOUR_LEADERBOARD_ID";
}
