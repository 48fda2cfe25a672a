using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Same shape as IBannerClient, with load results reported through OnAdLoaded or
    /// OnAdFailedToLoad.
    /// </summary>
    public interface INativeExpressAdClient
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

        // Creates a NativeExpressAdView object.
        void CreateNativeExpressAdView(
            string adUnitId, AdSize adSize, AdPosition position);

        // Creates a NativeExpressAdView object.
        void CreateNativeExpressAdView(
            string adUnitId, AdSize adSize, int x, int y);

        // Loads an ad.
        void LoadAd(AdRequest request);

        // Displays the nativeExpressView on the screen.
        void ShowNativeExpressAdView();

        // Hides the nativeExpressView from the screen.
        void HideNativeExpressAdView();

        // Removes the NativeExpressView and releases its resources.
        void DestroyNativeExpressAdView();
    }
}
