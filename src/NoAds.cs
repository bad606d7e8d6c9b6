/*
 * Keeps a no-ads purchase flag in PlayerPrefs and, once it is set, hides the no-ads button and
 * popup, raises the level bar and removes the AdMob banner. Awake restores the flag from a stored
 * value of 1. The purchase callbacks stop the activity indicator that StartLoader started, and a
 * completed purchase triggers the same hiding.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class NoAds : MonoBehaviour {

    [SerializeField]
    GameObject noAdsPopup;

    [SerializeField]
    GameObject noAdsButton;

    [SerializeField]
    RectTransform levelBar;

    public static NoAds instance = null;

    /// <summary>
    /// Static, so it survives scene reloads; only Awake and a completed purchase set it, and
    /// nothing here sets it back to false.
    /// </summary>
    public static bool noAdsEnabled;

    void Awake()
    {
        instance = this;

        if (PlayerPrefs.HasKey("NoAdsEnabled") && PlayerPrefs.GetInt("NoAdsEnabled") == 1)
        {
            noAdsEnabled = true;
            HideAllAds();
        }

    }

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
    }


    public void OnNoAdsPurchaseCompleted()
    {
        Handheld.StopActivityIndicator();
        noAdsEnabled = true;
        HideAllAds();
    }

    public void OnNoAdsPurchaseFailed()
    {
        Handheld.StopActivityIndicator();
    }

    void HideAllAds()
    {
        // The flag is written only when no key exists, so a value that is already stored is left
        // as it is.
        if (!PlayerPrefs.HasKey("NoAdsEnabled"))
            PlayerPrefs.SetInt("NoAdsEnabled", 1);
       
        PlayerPrefs.Save();

        noAdsButton.SetActive(false);
        noAdsPopup.SetActive(false);
        // Moves the level bar to a y of -20, into the space the banner took at the top.
        levelBar.anchoredPosition = new Vector2(levelBar.anchoredPosition.x, -20);
        HideBanner();
    }

    void HideBanner()
    {
        // The banner is null when none was created, and the banner is hidden before it is
        // destroyed.
        if (AdMob.bannerView != null)
        {
            AdMob.bannerView.Hide();
            AdMob.bannerView.Destroy();
        }
    }

    public void StartLoader()
    {
        print("loader");
        Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
        Handheld.StartActivityIndicator();    
    }
  
}
