using UnityEngine;
using GoogleMobileAds.Api;

public class InterstitialAds : MonoBehaviour
{
    InterstitialAd interstitial;

    private void Start()
    {
        string interstitialAdId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";
        interstitial = new InterstitialAd(interstitialAdId);
        interstitial.LoadAd(new AdRequest.Builder().Build());
    }

    public void ShowAdsIfLoaded()
    {
        // An ad shows only once, so the next one is loaded right after it.
        if (interstitial.IsLoaded())
        {
            interstitial.Show();
            interstitial.LoadAd(new AdRequest.Builder().Build());
        }
    }
}
