/// <summary>
/// Kinds of item a bundle can contain, stored as integer values.
/// </summary>
public enum BundleItemType : int
{
    Skin = 0,
    Weapon = 1,
    Chest = 2,
    SoftCurrency = 3,
}
