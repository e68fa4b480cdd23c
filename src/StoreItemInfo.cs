using System.Collections.Generic;

/// <summary>
/// An item of the title's store, as the shop shows it: its catalog class, its price in gems or in
/// real money (cents), and what it holds.
/// </summary>
public class StoreItemInfo
{
    public string Id;
    public string Name;
    public string ItemClass;
    public int GemPrice;
    public uint RealMoneyPrice;
    public List<string> Items = new List<string>();
    public Dictionary<string, uint> VirtualCurrencies = new Dictionary<string, uint>();
}
