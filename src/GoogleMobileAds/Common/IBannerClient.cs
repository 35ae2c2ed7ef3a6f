/*
 * Defines an internal banner-ad client: a view is created from an ad unit ID, size and position,
 * loaded with an AdRequest, then shown, hidden or destroyed, while events report loading, load
 * failure, opening, closing and leaving the application.
 */
using System;

namespace GoogleMobileAds.Common
{
    using Api;

    internal interface IBannerClient
    {
        event EventHandler<EventArgs> OnAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<EventArgs> OnAdOpening;

        event EventHandler<EventArgs> OnAdClosed;

        event EventHandler<EventArgs> OnAdLeavingApplication;

        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        void LoadAd(AdRequest request);

        void ShowBannerView();

        void HideBannerView();

        void DestroyBannerView();
    }
}
