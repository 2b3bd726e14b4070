// Stand-ins for the ad service (Unity Ads) and the phone's share sheet (SocialConnector).
using System;

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            isInitialized = true;
            Console.WriteLine("ads: initialised (test mode " + testMode + ")");
        }

        public static bool IsReady() => isInitialized;

        /// <summary>
        /// Only prints a line, where Unity Ads would play an ad.
        /// </summary>
        public static void Show()
        {
            Console.WriteLine("ad: shown");
        }
    }
}

namespace SocialConnector
{
    public static class SocialConnector
    {
        public static void Share(string text, string url, string imagePath)
        {
            Console.WriteLine("share: " + text + " | " + url + " | " + imagePath);
        }
    }
}
