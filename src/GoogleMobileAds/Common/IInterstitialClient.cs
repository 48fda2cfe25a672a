using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// LoadAd completes through events; IsLoaded lets a caller check before calling
    /// ShowInterstitial.
    /// </summary>
    public interface IInterstitialClient
    {
        // Raises the Ad is loaded event.
        event EventHandler<EventArgs> OnAdLoaded;

        // Raises the Ad failed to load event.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raises the Ad opened event.
        event EventHandler<EventArgs> OnAdOpening;

        // Raises the Ad closed event.
        event EventHandler<EventArgs> OnAdClosed;

        // Raises the Ad will leave the application event.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        // Creates an interstitial ad.
        void CreateInterstitialAd(string adUnitId);

        // Loads an interstitial ad.
        void LoadAd(AdRequest request);

        // Returns whether the interstitial ad is loaded.
        bool IsLoaded();

        // Present the interstitial ad on the screen.
        void ShowInterstitial();

        // Removes the interstitial ad and releases its resources.
        void DestroyInterstitial();
    }
}
