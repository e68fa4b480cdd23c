/// <summary>
/// A skin the player holds; New marks it until the player has seen it.
/// </summary>
public class SkinInfo
{
    public string Id;
    public string Name;
    public bool New;

    public SkinInfo(string id, string name, bool isNew)
    {
        Id = id;
        Name = name;
        New = isNew;
    }
}
