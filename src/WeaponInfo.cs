/// <summary>
/// A weapon the player holds: its cards (Count) and its level. Index is its place in
/// WeaponsManager.Weapons; New marks it until the player has seen it.
/// </summary>
public class WeaponInfo
{
    public string Id;
    public string Name;
    public int Count;
    public int Level;
    public bool New;
    public int Index;

    public WeaponInfo(string id, string name, int count, int level, bool isNew)
    {
        Id = id;
        Name = name;
        Count = count;
        Level = level;
        New = isNew;
        Index = WeaponsManager.Get.Weapons.FindIndex(w => w.name == name);
    }
}
