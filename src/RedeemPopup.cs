using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The popup of items received, from a coupon, or of a chest won.
/// </summary>
public class RedeemPopup : MonoBehaviour
{
    public Text Items;
    public GameObject Chest;

    public void Init(List<RewardsManager.ItemInstance> items)
    {
        Chest.SetActive(false);
        List<string> names = new List<string>();
        foreach (RewardsManager.ItemInstance item in items)
        {
            names.Add(item.DisplayName);
        }
        Items.text = string.Join("\n", names.ToArray());
    }

    public void ShowChest()
    {
        Items.text = string.Empty;
        Chest.SetActive(true);
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
