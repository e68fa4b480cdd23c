using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
#if USE_KONGREGATE
using Kongregate;
#endif

/// <summary>
/// Script attach on the GameObject Rack1 Bundle1 to Bundle4 in the Shop
/// </summary>
public class UIGemShop : MonoBehaviour
{
    //Parameters set in Inspector
    public bool IsVideo;

    public TextMeshProUGUI TimeRemaining;

    public UnityEngine.UI.Image Disabled;

    public int Gems;

    public string Bundle;

    public float RealMoneyPrice { get; private set; }

    public GameObject XsollaPrice;

    public GameObject KongregatePrice;

    //Scriptable Purchases Utilities
    StoreItemInfo mItem;

    TimeSpan mDelay;

    bool mReady;

    // Use this for initialization
    void Start()
    {
        mDelay = new TimeSpan(0, TitleData.Get.Economy.GemVideoMinutes, 0);
    }

    void Update()
    {
        if (IsVideo)
        {
            if (DateTime.UtcNow - PlayerData.Get.MyUserData.LastVideo < mDelay)
            {
                TimeSpan diff = mDelay - (DateTime.UtcNow - PlayerData.Get.MyUserData.LastVideo);
                DateTime d = new DateTime(diff.Ticks);
                TimeRemaining.text = d.ToString("HH:mm\\:ss");

                Disabled.enabled = true;
            }
            else
            {
                TimeRemaining.text = string.Empty;
                mReady = true;
                enabled = false;
                Disabled.enabled = false;
            }
        }
    }

    /// <summary>
    /// Notify purchased item
    /// </summary>
    public void PurchaseItem()
    {
        Sound.Get.Play(SoundNames.UI_CONFIRM);

        if (!IsVideo)
        {
            if (PlayerData.Get.IsGuest)
            {
                MenuManager.Get.ShowLoginPopup();
            }
            else
            {
                AnalyticsEvents.Get.LogUIEvent("BuyGems", Gems.ToString());
            }
        }
        else
        {
            if(!mReady)
            {
                return;
            }

            AdsManager.Get.RewardedVideoCompleted += OnComplete;
            AdsManager.Get.RewardedVideoHidden += OnAdHidden;

            MenuManager.Get.ShowVideoAd("GemsShop");
        }

    }

    /// <summary>
    /// Response of the server by purchasing a Real Money bundle
    /// </summary>
    /// <param name="success"> Returns if it worked or not </param>
    public void OnPurchaseResult(object success)
    {
        if ((string)success == "true")
        {

        }
    }

    void OnAdHidden()
    {
        AdsManager.Get.RewardedVideoHidden -= OnAdHidden;
        AdsManager.Get.RewardedVideoCompleted -= OnComplete;
    }

    private void OnComplete()
    {
        AnalyticsEvents.Get.LogUIEvent("ViewGemAd", string.Empty);
        AnalyticsEvents.Get.LogTransactionEvent("BuyGems", "ShopGemsBundle1", 0, 0, 0.0f, 0, Gems);

        enabled = true;
        mReady = false;
        PlayerData.Get.MyUserData.LastVideo = System.DateTime.UtcNow;

        PlayFabServer.Get.AddCurrency("HD", Gems, 0);

        Dictionary<string, string> newData = new Dictionary<string, string>();
        newData.Add("LastVideo", PlayerData.Get.MyUserData.LastVideo.ToString());
        PlayFabServer.Get.UpdateUserData(newData);
    }
}
