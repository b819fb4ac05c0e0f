// Stand-in for the Heyzap ads SDK: no ad network is reached; each call is printed, a fetched rewarded video is
// available at once and, shown, tells its listener it was watched to the end.
using UnityEngine;

namespace Heyzap
{
    public class HeyzapAds
    {
        public const int FLAG_NO_OPTIONS = 0;

        /// <summary>Starts the SDK: nothing is fetched yet.</summary>
        public static void Start(string publisherId, int options)
        {
            Debug.Log("Heyzap: start " + publisherId);
            HZIncentivizedAd.available = false;
        }

        public static void ShowDebugLogs()
        {
            Debug.Log("Heyzap: debug logs on");
        }

        public static void ShowMediationTestSuite()
        {
            Debug.Log("Heyzap: mediation test suite");
        }
    }

    public class HZInterstitialAd
    {
        public static void Show()
        {
            Debug.Log("Heyzap: interstitial ad shown");
        }
    }

    public class HZIncentivizedAd
    {
        public delegate void AdDisplayListener(string adState, string adTag);

        static AdDisplayListener listener;
        internal static bool available;

        public static void SetDisplayListener(AdDisplayListener adListener)
        {
            listener = adListener;
        }

        public static void Fetch()
        {
            Debug.Log("Heyzap: rewarded video fetched");
            available = true;
            listener?.Invoke("available", "default");
        }

        public static bool IsAvailable()
        {
            return available;
        }

        public static void Show()
        {
            Debug.Log("Heyzap: rewarded video shown");
            listener?.Invoke("incentivized_result_complete", "default");
        }
    }
}
