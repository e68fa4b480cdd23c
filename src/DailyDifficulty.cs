/// <summary>
/// Three daily difficulty levels, from Easy at zero to Hard at two.
/// </summary>
public enum DailyDifficulty : int
{
    Easy = 0,
    Medium = 1,
    Hard = 2,
}
