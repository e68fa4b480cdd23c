using System;

/// <summary>
/// What a chest of one rarity gives at level 1, from the title data "ChestConfigs".
/// </summary>
[Serializable]
public class ChestConfig
{
    public float BaseMedalCount;
    /// <summary>
    /// Medals added for each player level.
    /// </summary>
    public float GoldAdd;
    public float BaseGemCount;
    public float BaseCommonCount;
    public float BaseRareCount;
    public float BaseEpicCount;
}
