using System;

/// <summary>
/// One of the big bundles that the shop draws from, from the title data "BigBundleConfigs".
/// </summary>
[Serializable]
public class BigBundleConfig
{
    public string Name;
    public int HardCurrency;
    public int Chest;
    public int Fragments;
    public RewardRarity Skin;
    public int SoftCurrency;
}
