namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Format that determines how assets are rendered.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// Format where all assets are rendered into views created by code in a
        /// Google Mobile Ads SDK template.
        /// Java ref: NativeAppInstallAd
        /// </summary>
        CustomTemplate
    }
}
