// Stand-in for the Appodeal ad SDK: no network. initialize marks the asked types as loaded, show
// writes a line naming the ad, and a rewarded video runs its listener as if watched to the end.
using System;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoLoaded();
        void onRewardedVideoFailedToLoad();
        void onRewardedVideoShown();
        void onRewardedVideoClosed(bool finished);
        void onRewardedVideoFinished(int amount, string name);
    }
}

namespace AppodealAds.Unity.Api
{
    using AppodealAds.Unity.Common;

    public static class Appodeal
    {
        public const int INTERSTITIAL = 1, REWARDED_VIDEO = 2;
        static int loaded;
        static IRewardedVideoAdListener listener;

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener rewardedVideoCallbacks) => listener = rewardedVideoCallbacks;
        public static void initialize(string appKey, int adTypes) => loaded |= adTypes;
        public static bool isLoaded(int adType) => (loaded & adType) == adType;

        public static void show(int adType)
        {
            Console.WriteLine(adType == REWARDED_VIDEO ? "[ad] rewarded video" : "[ad] interstitial");
            if (adType != REWARDED_VIDEO || listener == null) return;
            listener.onRewardedVideoShown();
            listener.onRewardedVideoFinished(1, "reward");
            listener.onRewardedVideoClosed(true);
        }
    }
}
