/*
 * Gender values with explicit integers 0 to 2; zero is Unknown.
 */
namespace GoogleMobileAds.Api
{
    using GoogleMobileAds.Common;

    public enum Gender
    {
        Unknown = 0, 
        Male = 1, 
        Female = 2,
    }
}
