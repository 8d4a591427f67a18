/*
 * Contract for an ad loader: LoadAd takes a request, and the outcome arrives through the failure
 * event or the custom-template-loaded event.
 */
using System;

namespace GoogleMobileAds.Common
{
    using GoogleMobileAds.Api;

    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }
}
