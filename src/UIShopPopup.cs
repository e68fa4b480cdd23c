using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's confirmation popup: the item, its icon and its price in gems. Confirming buys the
/// store item from the backend, or the big bundle of the shop.
/// </summary>
public class UIShopPopup : MonoBehaviour
{
    public Text Title;
    public Text Price;
    public Image Icon;

    StoreItemInfo mItem;

    /// <summary>
    /// The shop's big bundle, at this price.
    /// </summary>
    public void Show(int price)
    {
        mItem = null;
        Title.text = string.Empty;
        Price.text = price.ToString();
        gameObject.SetActive(true);
    }

    public void Show(StoreItemInfo item, Sprite sprite, string text)
    {
        mItem = item;
        Title.text = string.IsNullOrEmpty(text) ? TextManager.Get.RequestText(item.Name) : text;
        Price.text = item.GemPrice.ToString();
        Icon.sprite = sprite;
        gameObject.SetActive(true);
    }

    public void Confirm()
    {
        gameObject.SetActive(false);
        StoreItemInfo item = mItem;
        if (item == null)
        {
            ShopMenu.Get.BigBundleShop.DoPurchase();
            return;
        }

        PlayFabServer.Get.PurchaseItem(item, bought =>
        {
            if (!bought)
            {
                Sound.Get.Play(SoundNames.UI_ERROR);
                return;
            }

            Sound.Get.Play(SoundNames.UI_BUY_CHESTS);
            if (item.ItemClass == "LittleBundle")
            {
                PlayerData.Get.MyUserData.UniquePurchases += item.Id + ";";
                PlayFabServer.Get.UpdateUserData(new Dictionary<string, string> { { "UniquePurchases", PlayerData.Get.MyUserData.UniquePurchases } });
                ShopMenu.Get.UpdateLittleBundle();
            }
        });
    }

    public void Cancel()
    {
        Sound.Get.Play(SoundNames.UI_BACK);
        gameObject.SetActive(false);
    }
}
