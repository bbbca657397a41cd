/*
 * On Start, initializes the Google Mobile Ads SDK once with either the test or the production app
 * id, chosen by usingTestAds, which is false here.
 */
using UnityEngine;
using GoogleMobileAds.Api;

public class AdsScript : MonoBehaviour
{
    private bool usingTestAds = false;

    public void Start()
    {
        if (usingTestAds)
        {
            InitTestAds();
        }
        else
        {
            InitProductionAds();
        }
    }

    private void InitProductionAds()
    {
        var appId = "YOUR_ADMOB_APP_ID";
        MobileAds.Initialize(appId);
    }

    private void InitTestAds()
    {
        string appId = "YOUR_ADMOB_TEST_APP_ID";
        MobileAds.Initialize(appId);
    }
}
