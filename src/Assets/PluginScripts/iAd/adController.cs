/*
 * Runs Heyzap ads: interstitials are gated by a cooldown flag, and rewarded (incentivized) videos
 * drive a video button and restart the game when completed. Start initializes the SDK, arms a
 * first cooldown, registers the rewarded-ad listener and prefetches a video. timeCheck turns true
 * only when a pending Invoke of timeCheckActivate fires, and both showAd and a completed reward
 * arm it again. Other scripts reach the instance through the static current set in Awake.
 */
using UnityEngine;
using Heyzap;

public class adController : MonoBehaviour
{
    [HideInInspector]
    public static adController current;
    int gameStartCounter;
    [HideInInspector]
    public bool timeCheck = false;


    /// <summary>
    /// These delays are in seconds and go to Invoke: the first interstitial can appear 60 s after
    /// Start, and later ones 100 s after the previous ad or a completed reward.
    /// </summary>
    int startGameDelayTime = 60;
    int ad2adDelayTime = 100;
    int afterIncentivizedDelay = 100;
    int afterIncentivizedDelayForIncentivized = 100;

    [HideInInspector]
    public bool timeCheckForIncentivized = true;

    [HideInInspector]
    public bool showAds = true;

    void Awake()
    {
        current = this;
    }

    // Use this for initialization
    void Start()
    {
        Debug.Log("heyzap - start call");

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);

        timeCheckStart(startGameDelayTime);
        HeyzapAds.ShowDebugLogs();

        // Runs for each rewarded-ad state the SDK reports; only the three matched states act, and
        // each turns the video button back on after showIncentivizedAd turned it off.
        HZIncentivizedAd.AdDisplayListener adListener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                onIncentivizedAdSuccess();
                GUiManager.instance.SetVideoButton(true);
            }
            if (adState.Equals("incentivized_result_incomplete"))
            {
                GUiManager.instance.SetVideoButton(true);
            }
            if(adState.Equals("available"))
            {
                GUiManager.instance.SetVideoButton(true);
            }
        };

        timeCheckForIncentivized = true;

        HZIncentivizedAd.SetDisplayListener(adListener);
        fetchIncentivizedAd();
    }

    public void onGameStart()
    {

    }


    public void timeCheckStart(int delayTime)
    {
        timeCheck = false;
        // Cancelling first stops an older pending activation from setting timeCheck before the new
        // delay has passed.
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);
    }
    public void timeCheckStartForIncentivized(int delayTime)
    {
        timeCheckForIncentivized = true;
    }

    void timeCheckActivate()
    {
        timeCheck = true;
    }

    void timeCheckActivateForIncentivized()
    {
        timeCheckForIncentivized = true;
    }

    public void showAd()
    {
        if (timeCheck == true)
        {
            HZInterstitialAd.Show();
            timeCheckStart(ad2adDelayTime);
        }
    }

    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public void showIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            Debug.Log("HZIncentivizedAd varrr");
            GUiManager.instance.SetVideoButton(false);
            HZIncentivizedAd.Show();
        }
        else
        {
            Debug.Log("HZIncentivizedAd yok");
        }
    }

    public void onIncentivizedAdSuccess()
    {
        timeCheckStart(afterIncentivizedDelay);
        GameManager.instance.StartGame(true);
    }

    public void TestHeyzap()
    {
        Debug.Log("test heyzap");
        HeyzapAds.ShowMediationTestSuite();
    }
}
