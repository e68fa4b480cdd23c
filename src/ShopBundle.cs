/*
 * Plain serializable records for a purchasable bundle and the typed, indexed, counted items in it.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class BundleItem
{
	public BundleItemType Type;

	public int Index;

	public int Quantity;
}

[Serializable]
public class ShopBundle
{
	public int Price;

	public List<BundleItem> Content;

	public string Name;
}
