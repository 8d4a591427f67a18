/*
 * Seven screen anchors where an ad can be placed.
 */
namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    public enum AdPosition
    {
        Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center
    }
}
