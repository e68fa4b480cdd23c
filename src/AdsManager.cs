using System;
using UnityEngine.Advertisements;

/// <summary>
/// Shows the ad network's rewarded videos and interstitials. A finished rewarded video raises
/// RewardedVideoCompleted, then every rewarded video raises RewardedVideoHidden when it closes; an
/// interstitial raises InterstitialCompleted when it closes.
/// </summary>
public class AdsManager
{
    private static AdsManager sInstance;
    public static AdsManager Get
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new AdsManager();
            }
            return sInstance;
        }
    }

    public event Action RewardedVideoCompleted;
    public event Action RewardedVideoHidden;
    public event Action InterstitialCompleted;

    /// <summary>
    /// False when no video is ready for the placement; nothing is raised then.
    /// </summary>
    public bool ShowRewardedVideo(string placement)
    {
        if (!Advertisement.IsReady(placement))
        {
            return false;
        }

        Advertisement.Show(placement, new ShowOptions { resultCallback = OnRewardedVideoResult });
        return true;
    }

    public bool ShowInterstitial(string placement)
    {
        if (!Advertisement.IsReady(placement))
        {
            return false;
        }

        Advertisement.Show(placement, new ShowOptions { resultCallback = OnInterstitialResult });
        return true;
    }

    void OnRewardedVideoResult(ShowResult result)
    {
        if (result == ShowResult.Finished && RewardedVideoCompleted != null)
        {
            RewardedVideoCompleted();
        }

        if (RewardedVideoHidden != null)
        {
            RewardedVideoHidden();
        }
    }

    void OnInterstitialResult(ShowResult result)
    {
        if (InterstitialCompleted != null)
        {
            InterstitialCompleted();
        }
    }
}
