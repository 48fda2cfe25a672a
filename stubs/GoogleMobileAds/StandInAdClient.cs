// Stand-in for the ad service, which is not rebuilt: the plugin's client factory hands out one
// plain client for banners and interstitials. Its loads succeed at once through OnAdLoaded, and
// showing or hiding an ad prints what a player would see.
using System;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

namespace GoogleMobileAds
{
    public static class ClientFactory
    {
        public static IBannerClient BuildBannerClient() { return new StandInAdClient(); }
        public static IInterstitialClient BuildInterstitialClient() { return new StandInAdClient(); }
    }

    public class StandInAdClient : IBannerClient, IInterstitialClient
    {
        private AdSize size;
        private bool isLoaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position) { size = adSize; }
        public void CreateBannerView(string adUnitId, AdSize adSize, int x, int y) { size = adSize; }
        public void CreateInterstitialAd(string adUnitId) { }

        public void LoadAd(AdRequest request)
        {
            isLoaded = true;
            if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
        }

        public bool IsLoaded() { return isLoaded; }
        public void ShowBannerView() { Console.WriteLine("[ads] banner shown, " + size.Width + "x" + size.Height); }
        public void HideBannerView() { Console.WriteLine("[ads] banner hidden"); }
        public void DestroyBannerView() { isLoaded = false; }

        public void ShowInterstitial()
        {
            Console.WriteLine("[ads] interstitial shown");
            if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
            Console.WriteLine("[ads] interstitial closed");
            if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
        }

        public void DestroyInterstitial() { isLoaded = false; }
    }
}
