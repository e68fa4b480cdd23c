using TMPro;
using UnityEngine;

/// <summary>
/// Script to purchase medal in the shop
/// </summary>
public class UIMedalShop : MonoBehaviour
{
    //Parameters set in Inspector
    public TextMeshProUGUI Name;

    public TextMeshProUGUI Price;

    public TextMeshProUGUI MedalAmount;

    public UnityEngine.UI.Image MedalImage;

    public GameObject BestValue;

    //Scriptable Purchases Utilities
    StoreItemInfo mItem;

    public int GemPrice { get; private set; }

    public int Medals { get; private set; }

    /// <summary>
    /// Subscribe to Unity GameData events
    /// </summary>
    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so updates still arrive while this item is
        // inactive.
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
    /// Initialize the price and quantity of medals obtained between the differents offers
    /// </summary>
    /// <param name="item"> StoreItemInfo to get the price and the quantity of medals for this offer</param>
    public void Init(StoreItemInfo item)
    {
        mItem = item;

        // Public so other code can read it; PurchaseItem compares the player's gems against it.
        GemPrice = item.GemPrice;
        Name.text = TextManager.Get.RequestText(item.Name);
        Price.text = GemPrice.ToString();

        // The medal amount comes from the item's "MD" entry, cast to int.
        Medals = (int)item.VirtualCurrencies["MD"];
        MedalAmount.text = Medals.ToString();

        // Runs the GemsUpdated handler once after the fields are set.
        GemsUpdated(0, true);
    }

    /// <summary>
    /// Show popup to confirm your purchase
    /// </summary>
    public void PurchaseItem()
    {
        // Guests go to the login popup before any gem check.
        if (PlayerData.Get.IsGuest)
        {
            MenuManager.Get.ShowLoginPopup();
            return;
        }
        // Gems are only compared here; the shop popup receives mItem to complete the purchase.
        if (PlayerData.Get.Currencies.Gems >= GemPrice)
        {
            AnalyticsEvents.Get.LogUIEvent("BuyMedals", Medals.ToString());

            AnalyticsManager.Get.LogBuyMedals(Medals);

            NotificationManager.Get.ShopPopup.Show(mItem, MedalImage.sprite, string.Empty);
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
