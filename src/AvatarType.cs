/// <summary>
/// Type of avatar.
/// </summary>
public enum AvatarType
{
	/// <summary>
	/// Waiting avatar for matchmaking.
	/// </summary>
	MatchmakingWaitingAvatar = 0,

	/// <summary>
	/// Avatar that can move around.
	/// </summary>
	PartyAvatar = 1,

	/// <summary>
	/// Avatar that shows whether its player is ready.
	/// </summary>
	Ready = 2,
}
