namespace GoogleMobileAds.Api
{
    // The position where the ad view should be shown, indicated by mask. Note
    // that the width of top and bottom Ads will still be of full screen width,
    // so if setting an offset, make sure that the ad you are using will still
    // be visible. Currently, banner ads are adaptive and the width will
    // generally be accurate. Smart banners now also adapt with current setup.
    public enum AdPosition
    {
        // The ad view is positioned at the top of the screen.
        Top = 0,  

        // The ad view is positioned at the bottom of the screen.
        Bottom = 1,

        // The ad view is positioned at the top left of the screen.
        TopLeft = 2,

        // The ad view is positioned at the top right of the screen.
        TopRight = 3,

        // The ad view is positioned at the bottom left of the screen.
        BottomLeft = 4,

        // The ad view is positioned at the bottom right of the screen.
        BottomRight = 5,
    }
}
