// A plain stand-in for the Google Mobile Ads plugin (namespace GoogleMobileAds.Api), with the
// members that the game calls. It shows nothing: it writes to the console what the real SDK would
// put on screen and keeps whether each ad is loaded and visible.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId) => Console.WriteLine("ads initialized: " + appId);
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition { Top }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdPosition position;

#pragma warning disable CS0067 // raised only by a real ad network
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;
#pragma warning restore CS0067

        public bool Loaded { get; private set; }
        public bool Visible { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            this.position = position;
        }

        /// <summary>A banner shows as soon as its ad has loaded.</summary>
        public void LoadAd(AdRequest request)
        {
            Loaded = true;
            Visible = true;
            Console.WriteLine($"banner shown: {adUnitId} at {position}");
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public void Hide()
        {
            Visible = false;
            Console.WriteLine("banner hidden: " + adUnitId);
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request) => loaded = true;

        public bool IsLoaded() => loaded;

        /// <summary>A loaded ad shows once; another must be loaded before the next show.</summary>
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Console.WriteLine("interstitial shown: " + adUnitId);
        }
    }
}
