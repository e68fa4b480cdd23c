using System;

/// <summary>
/// The title's prices and rules of the economy, from the title data "Economy".
/// </summary>
[Serializable]
public class EconomyInfo
{
    public int CommonPrice;
    public int RarePrice;
    public int EpicPrice;
    public int LegendaryPrice;
    /// <summary>
    /// Share of the card price paid in medals for a duplicate.
    /// </summary>
    public float DuplicateMultiplier;
    /// <summary>
    /// Percent more chest items for each player level.
    /// </summary>
    public float ChestItemEvolution;
    /// <summary>
    /// Percent by which a chest's medals vary either way.
    /// </summary>
    public float MedalsVariation;
    public int DeathsBeforeTryWeapon;
    public int DeathsBeforeVideoAd;
    public int GemVideoMinutes;
    public int WeaponVideoMinutes;
    /// <summary>
    /// Every this many levels the level-up gives a silver chest.
    /// </summary>
    public int SilverChestLevel;
    public int GoldChestLevel;
}
