using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to purchase Little offer in the shop
/// </summary>
public class UILittleBundleShop : MonoBehaviour
{
    //Parameters set in Inspector
    public TextMeshProUGUI Text;

    public int ItemIndex;

    public TextMeshProUGUI Price;

    public TextMeshProUGUI Description;

    public TextMeshProUGUI TimeLeft;

    public Image SkinImage;

    public Image ItemImage;

    private Weapon mWeapon;

    //Price of the bundle in gems
    private int mGemPrice;

    //Scriptable Purchases Utilities
    StoreItemInfo mBundle;

    DateTime mExpirationDate;

    /// <summary>
    /// Update to display the time remaining before the end of the bundle
    /// </summary>
    private void Update()
    {
        // Once expired, the video gem item is shown in this bundle's place and this one is hidden.
        // The early return also avoids a negative countdown.
        if (mExpirationDate < DateTime.UtcNow)
        {
            ShopMenu.Get.VideoGem.gameObject.SetActive(true);
            gameObject.SetActive(false);
            return;
        }

        TimeSpan difference = mExpirationDate - DateTime.UtcNow;

        // TotalDays is truncated by the int cast: 2 days 5 h 7 min shows "2 days 05h07 remaining".
        TimeLeft.text = (int)difference.TotalDays + " days " + difference.Hours.ToString("D2") + "h" + difference.Minutes.ToString("D2") + " remaining";
    }

    /// <summary>
    /// Initialize the little offer
    /// </summary>
    /// <param name="bundle">StoreItemInfo of this offer which contains the price, the numbers of card you get </param>
    /// <param name="weapon">Weapon linked with this offer</param>
    public void Init(StoreItemInfo bundle, Weapon weapon)
    {
        // Compared with DateTime.UtcNow in Update, so this date is read as a UTC time.
        mExpirationDate = TitleData.Get.Promo.ExpirationDate;

        mBundle = bundle;
        mWeapon = weapon;
        // PurchaseItem checks gems against this cached price.
        mGemPrice = mBundle.GemPrice;
        ItemImage.sprite = mWeapon.WeaponISOSprite;
        
        Price.text = mBundle.GemPrice.ToString();

        Text.text = TitleData.Get.Promo.LittleBundleTitle;
        Description.text = "x" + TitleData.Get.Promo.LittleBundleQuantity;
    }

    /// <summary>
    /// Notify purchased item
    /// </summary>
    public void PurchaseItem()
    {
        // Guests go to the login popup before any gem check.
        if (PlayerData.Get.IsGuest)
        {
            MenuManager.Get.ShowLoginPopup();
            return;
        }
        // Gems are only compared here; with too few nothing happens. With enough, the shop popup
        // gets the bundle and a label such as "Title x3".
        if (PlayerData.Get.Currencies.Gems >= mGemPrice)
        {
            Sound.Get.Play(SoundNames.UI_CONFIRM);

            AnalyticsEvents.Get.LogUIEvent("BuyBundle1", mBundle.Id);

            NotificationManager.Get.ShopPopup.Show(mBundle, mWeapon.WeaponISOSprite, TitleData.Get.Promo.LittleBundleTitle + " x" + TitleData.Get.Promo.LittleBundleQuantity);
        }
    }
}
