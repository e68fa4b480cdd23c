/// <summary>
/// Categories of store item, from chests to shop currency bundles.
/// </summary>
public enum ItemClass : int
{
    Chest = 0,
    LittleBundle = 1,
    BigBundle = 2,
    ShopMedalsBundle = 3,
    ShopGemsBundle = 4,
}
