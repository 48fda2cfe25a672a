namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Specifies positions for an ad on the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Represents the top position.
        /// </summary>
        Top = 0,

        /// <summary>
        /// Represents the bottom position.
        /// </summary>
        Bottom = 1,

        /// <summary>
        /// Represents the top left position.
        /// </summary>
        TopLeft = 2,

        /// <summary>
        /// Represents the top right position.
        /// </summary>
        TopRight = 3,

        /// <summary>
        /// Represents the bottom left position.
        /// </summary>
        BottomLeft = 4,

        /// <summary>
        /// Represents the bottom right position.
        /// </summary>
        BottomRight = 5,

        /// <summary>
        /// Represents the center position.
        /// </summary>
        Center = 6
    }
}
