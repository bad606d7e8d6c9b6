/*
 * Shows Unity Ads videos and routes their results. ShowAd records whether the zone is
 * rewardedVideo, shows the ad with AdCallbackhandler as callback and starts WaitForAd, which
 * freezes game time while the ad shows. On a finished rewarded video, the handler rewards the
 * first active panel among second chance, offline earnings and the skin popup. A skipped or failed
 * ad stops an open second-chance panel.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections;


public class UnityAds : MonoBehaviour{

    public static UnityAds instance;
    
    /// <summary>
    /// Overwritten by each ShowAd call and read in AdCallbackhandler, so it reflects only the
    /// latest ad.
    /// </summary>
    bool rewardVideo;
    int currentskinID;

    [SerializeField] private string gameID_IOS = "YOUR_IOS_GAME_ID";
    [SerializeField] private string gameID_ANDROID = "YOUR_ANDROID_GAME_ID";

    private void Awake()
    {
        instance = this;
        Advertisement.Initialize(gameID_ANDROID);
    }

    void Start () {
		
	}

    
    /// <summary>
    /// Coroutine; callers start it with StartCoroutine, as SkinManager does. Only an exact match of
    /// rewardedVideo sets the reward flag.
    /// </summary>
    public IEnumerator ShowAd(string zone,int skinID)
    {
        print("ShowAD");
    
        
        if (string.Equals(zone,"rewardedVideo"))
        {
            print("rewardedVideo");
            rewardVideo = true;
            currentskinID = skinID;

        }
        else
        {
            print("video");
            rewardVideo = false;
        }
        
        print("zone "+zone);
        // An empty zone is passed to Show as null.
        if (string.Equals(zone, string.Empty))
        {
            zone = null;
        }
      
        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackhandler;
     
        yield return null;

        Advertisement.Show(zone,options);
        // WaitForAd keeps Time.timeScale at 0 for as long as Advertisement.isShowing is true.
        StartCoroutine(WaitForAd());
       
    }
   
    /// <summary>
    /// If several panels are active, only the first in this chain gets the reward.
    /// </summary>
    void AdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (rewardVideo)
                {
                    if (MenuManager.instance.secondChancePanel.activeInHierarchy)
                        MenuManager.instance.PlaySecondChance();
                    else
                    if (OfflineMoneyEarning.instance.earnedMoneyPopup.activeInHierarchy)
                        OfflineMoneyEarning.instance.Get3x();
                    else if (SkinManager.instance.skinPopup.activeInHierarchy)
                        SkinManager.instance.RewardingSkin();
                }
                Debug.Log("Ad Finished. Rewarding player...");
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                if (MenuManager.instance.secondChancePanel.activeInHierarchy)
                    MenuManager.instance.StopSecondChance();
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                if (MenuManager.instance.secondChancePanel.activeInHierarchy)
                    MenuManager.instance.StopSecondChance();
                break;
        }
    }

    /// <summary>
    /// Yields one frame after freezing time before the first isShowing check.
    /// </summary>
    IEnumerator WaitForAd()
    {
        Time.timeScale = 0f;
        yield return null;
 
        while (Advertisement.isShowing)
        {
            print("IS SHOWING");
            
            yield return null;
        }
 
        // Restores a scale of 1, not whatever scale was set before the ad.
        Time.timeScale = 1f;
    }
}
