namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents the positions that an ad view may occupy on the screen.
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// Top of the screen, centered horizontally.
        /// </summary>
        Top = 0,

        /// <summary>
        /// Bottom of the screen, centered horizontally.
        /// </summary>
        Bottom = 1,

        /// <summary>
        /// Top left corner of the screen.
        /// </summary>
        TopLeft = 2,

        /// <summary>
        /// Top right corner of the screen.
        /// </summary>
        TopRight = 3,

        /// <summary>
        /// Bottom left corner of the screen.
        /// </summary>
        BottomLeft = 4,

        /// <summary>
        /// Bottom right corner of the screen.
        /// </summary>
        BottomRight = 5
    }
}
