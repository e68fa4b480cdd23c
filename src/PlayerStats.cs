/// <summary>
/// A player's results in the current match.
/// </summary>
public class PlayerStats
{
    public int Score;
    /// <summary>
    /// The score when the player last died.
    /// </summary>
    public SafeInt ScoreBeforeDeath;
    public int Kills;
    public int TotalKills;
    public int Deaths;
    public string Killer;
    public float StartTime;
    public float DeathTime;
    public int Rank;
    /// <summary>
    /// Best rank reached, 0 before any.
    /// </summary>
    public int TopPosition;
    public bool InLeaderboard;
    public float LastTimeInLeaderboard;
    public float TimeInLeaderboard;
    public float TimeWithCrown;
}
