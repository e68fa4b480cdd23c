/*
 * Gives the player gems for watching a rewarded video. WatchVideo subscribes to AdsManager events
 * and asks MenuManager to play the ad. On completion the code logs analytics, credits Gems as "HD"
 * currency, records and saves LastVideo, and hides both this panel and the results bundle. When
 * the ad is hidden, both handlers are unsubscribed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIResultAd : MonoBehaviour {

    public float RealMoneyPrice { get; private set; }
    /// <summary>
    /// Number of gems credited and logged on completion; nothing in this class assigns it.
    /// </summary>
    public int Gems;

    private StoreItemInfo mItem;

    void Start () {
		
	}
	
	public void WatchVideo()
    {
        // Subscribing before the ad is shown means the completion event cannot fire before the
        // handler is attached.
        AdsManager.Get.RewardedVideoCompleted += OnComplete;
        AdsManager.Get.RewardedVideoHidden += OnAdHidden;
        MenuManager.Get.ShowVideoAd("GemsDeath");
    }

    void OnAdHidden()
    {
        // Removing both handlers keeps repeated WatchVideo calls from stacking subscriptions and
        // crediting gems more than once.
        AdsManager.Get.RewardedVideoHidden -= OnAdHidden;
        AdsManager.Get.RewardedVideoCompleted -= OnComplete;
    }
    void OnComplete()
    {
        Debug.LogWarning("gemsvideo watched");
        AnalyticsEvents.Get.LogUIEvent("ViewGemAd", string.Empty);
        AnalyticsEvents.Get.LogTransactionEvent("BuyGems", "ShopGemsBundle1", 0,0,0,0, Gems);
        enabled = true;
        PlayerData.Get.MyUserData.LastVideo = System.DateTime.UtcNow;
        PlayFabServer.Get.AddCurrency("HD", Gems, 0);
        // The same timestamp is saved to PlayFab user data as its ToString text.
        Dictionary<string, string> data = new Dictionary<string, string>{
            { "LastVideo", PlayerData.Get.MyUserData.LastVideo.ToString() }};
        PlayFabServer.Get.UpdateUserData(data);
        
        gameObject.SetActive(false);
        MenuManager.Get.ResultsScreen.ResultBundle.SetActive(false);
    }
  
   
}
