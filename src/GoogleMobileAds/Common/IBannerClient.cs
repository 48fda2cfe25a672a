using System;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// Load results come back through OnAdLoaded or OnAdFailedToLoad, not from LoadAd.
    /// </summary>
    public interface IBannerClient
    {
        // Raises Ad is loaded event.
        event EventHandler<EventArgs> OnAdLoaded;

        // Raises Ad failed to load event.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        // Raises Ad opened event.
        event EventHandler<EventArgs> OnAdOpening;

        // Raises Ad closed event.
        event EventHandler<EventArgs> OnAdClosed;

        // Raises Ad will leave the application event.
        event EventHandler<EventArgs> OnAdLeavingApplication;

        // Creates a bannerView object.
        void CreateBannerView(
            string adUnitId, AdSize adSize, AdPosition position);

        // Creates a bannerView object.
        void CreateBannerView(
            string adUnitId, AdSize adSize, int x, int y);

        // Loads an ad.
        void LoadAd(AdRequest request);

        // Displays the banner view on the screen.
        void ShowBannerView();

        // Hides the banner view from the screen.
        void HideBannerView();

        // Removes the banner view and releases its resources.
        void DestroyBannerView();
    }
}
