using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to purchase chest in the shop
/// </summary>
public class UIChestShop : MonoBehaviour
{
    //Parameters set in Inspector
    public TextMeshProUGUI Name;

    public TextMeshProUGUI GemPrice;

    public TextMeshProUGUI Description;

    public Image ChestImage;

    //Scriptable Purchases Utilities
    StoreItemInfo mItem;

    private int mGemPrice;

    /// <summary>
    /// Subscribe to Unity GameData events
    /// </summary>
    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so gem updates still arrive while this
        // item is inactive.
        PlayerData.Get.GemsUpdated += GemsUpdated;
    }

    /// <summary>
    /// Unsubscribe to Unity GameData events
    /// </summary>
    private void OnDestroy()
    {
        PlayerData.Get.GemsUpdated -= GemsUpdated;
    }

    /// <summary>
    /// Initialize the chest callbacks and prices
    /// </summary>
    public void Init(StoreItemInfo chest)
    {
        mItem = chest;

        // PurchaseItem compares gems against this cached price, not against mItem.
        mGemPrice = chest.GemPrice;

        Name.text = TextManager.Get.RequestText(chest.Name);
        GemPrice.text = chest.GemPrice.ToString();
        // The description key is the item name with "_DESC" appended, e.g. "CHEST_A" becomes
        // "CHEST_A_DESC".
        Description.text = TextManager.Get.RequestText(chest.Name + "_DESC");

        // Runs the same handler the GemsUpdated event uses, once, after the fields above are set.
        GemsUpdated(0, true);
    }

    /// <summary>
    /// Notify purchased item
    /// </summary>
    public void PurchaseItem()
    {
        // Guests go to the login popup before any gem check, so they never reach the shop popup.
        if (PlayerData.Get.IsGuest)
        {
            MenuManager.Get.ShowLoginPopup();
            return;
        }
        // Gems are only compared here; nothing is deducted in this method, it only opens the shop
        // popup for mItem.
        if (PlayerData.Get.Currencies.Gems >= mGemPrice)
        {
            Sound.Get.Play(SoundNames.UI_CONFIRM);

            AnalyticsEvents.Get.LogUIEvent("BuyChest", Name.text);

            AnalyticsManager.Get.LogCratePurchase(Name.text);

            NotificationManager.Get.ShopPopup.Show(mItem, ChestImage.sprite, string.Empty);
        }
        else
        {
            Sound.Get.Play(SoundNames.UI_ERROR);
        }

    }

    void GemsUpdated(int count, bool directSet)
    {
    }
}
