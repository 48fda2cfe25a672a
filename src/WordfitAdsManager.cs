using System;
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;
using GoogleMobileAds.Common;

/// <summary>
/// The banner shown during a match and the interstitial shown at the board list, through the ad
/// plugin's clients.
/// </summary>
public class WordfitAdsManager
{
    private static readonly string BANNER_AD_UNIT_ID = "wordfit-banner";
    private static readonly string INTERSTITIAL_AD_UNIT_ID = "wordfit-interstitial";

    private readonly WordfitGameManager wordGame;

    private IBannerClient bannerClient;
    private readonly AdSize bannerSize = AdSize.Banner;
    private bool isBannerLoaded;
    /// <summary>
    /// Set only once the banner is loaded, so it also means visible.
    /// </summary>
    private bool isBannerShowing;
    private bool isBannerHiddenByPlayer;

    private IInterstitialClient interstitialClient;
    private int countPointsThatCanShowInterstitial;

    public WordfitAdsManager(WordfitGameManager wordGame)
    {
        this.wordGame = wordGame;
    }

    // ================================================= BANNER

    /// <summary>
    /// Made and loaded once; it shows as soon as it is loaded if the match still wants it.
    /// </summary>
    private void CreateBannerIfNeeded()
    {
        if (this.bannerClient != null)
        {
            return;
        }

        this.bannerClient = ClientFactory.BuildBannerClient();
        this.bannerClient.OnAdLoaded += (sender, args) => { this.isBannerLoaded = true; };
        this.bannerClient.OnAdFailedToLoad += (sender, args) => { Debug.Log("Banner failed to load: " + args.Message); };
        this.bannerClient.CreateBannerView(BANNER_AD_UNIT_ID, this.bannerSize, AdPosition.Bottom);
        this.bannerClient.LoadAd(new AdRequest.Builder().Build());
    }

    public void BannerShouldBeVisibleNow()
    {
        if (WordfitDebugOptions.IsDebugForceRemoveBanner() || this.isBannerHiddenByPlayer)
        {
            return;
        }

        this.CreateBannerIfNeeded();
        if (!this.isBannerLoaded || this.isBannerShowing)
        {
            return;
        }

        this.bannerClient.ShowBannerView();
        this.isBannerShowing = true;
    }

    /// <summary>
    /// Hidden in the menus; the next match may show it again.
    /// </summary>
    public void HideBanner()
    {
        this.isBannerHiddenByPlayer = false;
        this.HideBannerView();
    }

    private void HideBannerView()
    {
        if (!this.isBannerShowing)
        {
            return;
        }

        this.bannerClient.HideBannerView();
        this.isBannerShowing = false;
    }


    /// <summary>
    /// The share of the screen's height that the banner covers, 0 while it is not visible.
    /// </summary>
    public float GetCurrentBannerHeightFactor()
    {
        if (WordfitDebugOptions.IsDebugRandomizeBannerSize())
        {
            return UnityEngine.Random.Range(0.03f, 0.15f);
        }

        if (!this.isBannerShowing)
        {
            return 0f;
        }

        return (float)this.bannerSize.Height / Screen.height;
    }

    public bool ShouldShowHideBannerButton()
    {
        return this.isBannerShowing;
    }

    /// <summary>
    /// Hides the banner for the rest of the match.
    /// </summary>
    public void HandleClickedHideBanner()
    {
        this.isBannerHiddenByPlayer = true;
        this.HideBannerView();
    }

    // ================================================= INTERSTITIAL

    public void UpdateLoadInterstitialIfNeeded()
    {
        if (this.interstitialClient != null)
        {
            return;
        }

        this.interstitialClient = ClientFactory.BuildInterstitialClient();
        this.interstitialClient.OnAdFailedToLoad += (sender, args) => {
            // Dropped, so the next check tries again.
            Debug.Log("Interstitial failed to load: " + args.Message);
            this.interstitialClient = null;
        };
        this.interstitialClient.OnAdClosed += (sender, args) => {
            // A shown interstitial is spent; a new one loads at the next check.
            this.interstitialClient.DestroyInterstitial();
            this.interstitialClient = null;
        };
        this.interstitialClient.CreateInterstitialAd(INTERSTITIAL_AD_UNIT_ID);
        this.interstitialClient.LoadAd(new AdRequest.Builder().Build());
    }

    /// <summary>
    /// Shows a loaded interstitial every second time the board list reaches this point.
    /// </summary>
    public void OnPointThatCanShowInterstitial()
    {
        this.countPointsThatCanShowInterstitial++;
        if (this.countPointsThatCanShowInterstitial % 2 != 0 && !WordfitDebugOptions.IsDebugAlwaysShowInterstitial())
        {
            return;
        }

        if (this.interstitialClient == null || !this.interstitialClient.IsLoaded())
        {
            return;
        }

        this.wordGame.analyticsEventManager.SendEvent(WordfitAnalyticsEventType.SELBOARD_SHOW_INTERSTITIAL);
        this.interstitialClient.ShowInterstitial();
    }
}
