/// <summary>
/// Chest tiers, numbered zero to five, stored as integers.
/// </summary>
public enum ChestRarity : int
{
    Daily = 0,
    Bronze = 1,
    Silver = 2,
    Gold = 3,
    Diamond = 4,
    Free = 5,
}
