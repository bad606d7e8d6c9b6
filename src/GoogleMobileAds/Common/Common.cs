/*
 * Declares three client interfaces for the mobile ads layer. The first is an ad loader that takes
 * an AdRequest and exposes a load-failure event and a custom-template-loaded event. The second is
 * a custom native template client that reads its image bytes, text and clicks by asset key. The
 * third is an app-level client for initialization and for volume, mute and iOS background pause
 * settings.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Common
{

    // Common interface for the ad loader client.
    public interface IAdLoaderClient
    {
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        void LoadAd(AdRequest request);
    }

    // Common interface for the custom native client.
    public interface ICustomNativeTemplateClient
    {
        string GetTemplateId();

        byte[] GetImageByteArray(string key);

        List<string> GetAvailableAssetNames();

        string GetText(string key);

        void PerformClick(string assetName);

        void RecordImpression();
    }

    // Common interface for the MobileAdsClient.
    public interface IMobileAdsClient
    {
        void Initialize(string appId);

        void SetApplicationVolume(float volume);

        void SetApplicationMuted(bool muted);

        void SetiOSAppPauseOnBackground(bool pause);
    }
}
