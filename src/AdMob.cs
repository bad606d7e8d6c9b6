using GoogleMobileAds.Api;
using UnityEngine;

/// <summary>
/// Shows the banner at the top, unless ads were removed; NoAds hides it.
/// </summary>
public class AdMob : MonoBehaviour
{
    public static BannerView bannerView;

    [SerializeField] private string bannerID;

    private void Start()
    {
        // NoAds has read a kept purchase in its Awake.
        if (NoAds.noAdsEnabled)
            return;

        bannerView = new BannerView(bannerID, AdSize.Banner, AdPosition.Top);
        bannerView.LoadAd(new AdRequest());
    }
}
