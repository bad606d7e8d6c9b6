// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): the banner prints what it is asked
// to do, and the event types that src/GoogleMobileAds names.
using System;

namespace GoogleMobileAds.Api
{
    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest { }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class BannerView
    {
        readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request) => UnityEngine.Debug.Log("Banner: shown at the " + position);
        public void Hide() => UnityEngine.Debug.Log("Banner: hidden");
        public void Destroy() => UnityEngine.Debug.Log("Banner: destroyed");
    }
}
