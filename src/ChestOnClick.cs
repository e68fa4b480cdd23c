using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chest slot of the menu's chest box: how many chests of its rarity the player holds, and
/// opening one when clicked.
/// </summary>
public class ChestOnClick : MonoBehaviour
{
    public Text CountText;
    public Button OpenButton;

    public int Count { get; set; }
    public Chest CurrentChest { get; set; }

    public void Refresh()
    {
        CountText.text = Count > 0 ? "x" + Count : string.Empty;
        OpenButton.interactable = Count > 0 && CurrentChest != null;
    }

    public void OnClick()
    {
        if (Count <= 0 || CurrentChest == null)
        {
            return;
        }

        if (CurrentChest.Rarity == ChestRarity.Daily)
        {
            RewardsManager.Get.OpenDailyChestWithKey(null);
        }
        else
        {
            RewardsManager.Get.OpenChest(CurrentChest);
        }
    }
}
