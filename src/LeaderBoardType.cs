/// <summary>
/// Used for saving player score in playfab stats.
/// </summary>
public enum LeaderBoardType
{
	/// <summary>
	/// Descriptor parameter for PVP leaderboard.
	/// </summary>
	PVP = 0,
}
