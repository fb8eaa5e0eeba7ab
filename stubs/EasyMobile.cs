// Stand-in for the EasyMobile plug-in (ads, game services, store review, sharing). These are ad
// and sign-in services, not rebuilt: each call logs what it was asked and returns at once.
using UnityEngine;

namespace EasyMobile
{
    public enum BannerAdPosition { Top, Bottom }

    public static class RuntimeManager
    {
        public static void Init() { Debug.Log("EasyMobile: Init"); }
    }

    public static class GameServices
    {
        static bool sIsInitialized;
        internal static void Forget() { sIsInitialized = false; }
        public static void Init() { sIsInitialized = true; Debug.Log("GameServices: Init"); }
        public static void ManagedInit() { sIsInitialized = true; Debug.Log("GameServices: ManagedInit"); }
        public static bool IsInitialized() => sIsInitialized;
        public static void ReportScore(long score, string leaderboardName) { Debug.Log("GameServices: ReportScore " + score + " to " + leaderboardName); }
        public static void UnlockAchievement(string achievementName) { Debug.Log("GameServices: UnlockAchievement " + achievementName); }
        public static void ShowLeaderboardUI(string leaderboardName) { Debug.Log("GameServices: ShowLeaderboardUI " + leaderboardName); }
    }

    public static class Advertising
    {
        public static void ShowBannerAd(BannerAdPosition position) { Debug.Log("Advertising: ShowBannerAd " + position); }
        public static void HideBannerAd() { Debug.Log("Advertising: HideBannerAd"); }
        /// <summary>
        /// Always true here, whereas the plug-in reports whether an interstitial has actually
        /// loaded.
        /// </summary>
        public static bool IsInterstitialAdReady() => true;
        public static void ShowInterstitialAd() { Debug.Log("Advertising: ShowInterstitialAd"); }
    }

    public static class StoreReview
    {
        public static void RequestRating() { Debug.Log("StoreReview: RequestRating"); }
    }

    public static class Sharing
    {
        /// <summary>
        /// Writes no file, though it returns the path under persistentDataPath where the plug-in
        /// saves the PNG.
        /// </summary>
        public static string SaveScreenshot(string filename)
        {
            Debug.Log("Sharing: SaveScreenshot " + filename);
            return System.IO.Path.Combine(Application.persistentDataPath, filename + ".png");
        }
        public static void ShareImage(string imagePath, string message, string subject) { Debug.Log("Sharing: ShareImage " + imagePath + " \"" + message + "\""); }
    }
}
