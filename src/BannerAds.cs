using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class BannerAds : MonoBehaviour
{
    BannerView bannerView;

    private void Start()
    {
    }

    private void InitBannerView()
    {
        string bannerAdId = "YOUR_ADMOB_BANNER_AD_UNIT_ID";
        // Replaces any earlier view without destroying it; the view is placed at the top of the
        // screen in the standard banner size.
        bannerView = new BannerView(bannerAdId, AdSize.Banner, AdPosition.Top);
    }

    public void ShowBanner()
    {
        InitBannerView();
        bannerView.LoadAd(new AdRequest.Builder().Build());
    }

    public void HideBanner()
    {
        // Hiding is a no-op until one of the init methods has created a view.
        if (bannerView != null)
        {
            bannerView.Hide();
        }
    }

    private void InitTestBannerView()
    {
        string bannerAdId = "YOUR_ADMOB_TEST_BANNER_AD_UNIT_ID";
        // Handlers are attached only to the test banner, and only just after it is created.
        bannerView = new BannerView(bannerAdId, AdSize.Banner, AdPosition.Top);
        // Called when an ad request has successfully loaded.
        bannerView.OnAdLoaded += HandleOnAdLoaded;
        // Called when an ad request failed to load.
        bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        // Called when an ad is clicked.
        bannerView.OnAdOpening += HandleOnAdOpened;
        // Called when the user returned from the app after an ad click.
        bannerView.OnAdClosed += HandleOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        bannerView.OnAdLeavingApplication += HandleOnAdLeftApplication;
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }

    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleOnAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }
}
