// Stand-in for the ad network's SDK (Unity Ads' Advertisement API, only the calls the game makes):
// every placement is ready, and a rewarded video or an interstitial shows at once and reports on the
// next frame that it finished. Not the maker's code.
using System;
using UnityEngine;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        public static bool IsReady(string placementId) { return true; }

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[Ads] showing " + placementId);
            Engine.NextFrame(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
