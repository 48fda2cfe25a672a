namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender of the user account.
    /// </summary>
    public enum Gender
    {
        /// <summary>
        /// Gender is unknown.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// User is a male.
        /// </summary>
        Male = 1,

        /// <summary>
        /// User is a female.
        /// </summary>
        Female = 2
    }
}
