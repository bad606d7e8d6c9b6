/*
 * Pays coins for time spent away from the game. The wall-clock time is written to PlayerPrefs when
 * the app pauses, and on Start it is read back, with any missing key defaulting to the current
 * value. The whole minutes since then, times the earning rate, become currentEarnedMoney. A
 * positive amount opens the popup, which pays on claim and can be tripled once through a rewarded
 * ad that ends in Get3x.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using DG.Tweening;

public class OfflineMoneyEarning : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake replaces any earlier one.
    /// </summary>
    public static OfflineMoneyEarning instance;

    [SerializeField]
    public GameObject earnedMoneyPopup;
    [SerializeField]
    private GameObject x3Button;
    [SerializeField]
    private Text earnedMoneyText;
    public int currentEarnedMoney;

    private int lastPlaySecond;
    private int lastPlayMinute;
    private int lastPlayHour;
    private int lastPlayDay;
    private int lastPlayMonth;
    private int lastPlayYear;

    private int days;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // LoadTime must fill the fields before CheckDate builds the last-play DateTime from them.
        LoadTime();
        CheckDate();
    }

    private void Update()
    {
        
    }

    private void CheckDate()
    {
        DateTime now = DateTime.Now;
        DateTime last = new DateTime(lastPlayYear, lastPlayMonth, lastPlayDay, lastPlayHour, lastPlayMinute, lastPlaySecond);

        TimeSpan difference = now.Subtract(last);

        // Whole minutes only, with seconds dropped: 1 day 2 h 5 min 40 s gives 1440 + 120 + 5 =
        // 1565. A clock earlier than the saved time gives a negative value and no reward.
        int timeFromLastPlayInMinute = difference.Days * 24 * 60 + difference.Hours * 60 + difference.Minutes;
        print(timeFromLastPlayInMinute);
        if ( timeFromLastPlayInMinute > 0)
        {
            print("EARNED MONEY");
            // The product is truncated, so 1565 minutes at 0.5 per minute gives 782; a rate too
            // small to reach 1 leaves the popup closed.
            currentEarnedMoney = (int)(timeFromLastPlayInMinute * PowerManager.instance.currentEarningMoney);

            if(currentEarnedMoney > 0)
            {
                
                x3Button.SetActive(true);
                earnedMoneyPopup.SetActive(true);
                earnedMoneyText.text = currentEarnedMoney.ToString();
            }
        }
    }

    /// <summary>
    /// On first run no keys exist, so each field takes the current value and CheckDate finds a gap
    /// of zero minutes.
    /// </summary>
    private void LoadTime()
    {
        if (PlayerPrefs.HasKey("lastPlayYear"))
        {
            lastPlayYear = PlayerPrefs.GetInt("lastPlayYear");
        }
        else
        {
            lastPlayYear = DateTime.Now.Year;
        }

        if (PlayerPrefs.HasKey("lastPlayMonth"))
        {
            lastPlayMonth = PlayerPrefs.GetInt("lastPlayMonth");
        }
        else
        {
            lastPlayMonth = DateTime.Now.Month;
        }

        if (PlayerPrefs.HasKey("lastPlayDay"))
        {
            lastPlayDay = PlayerPrefs.GetInt("lastPlayDay");
        }
        else
        {
            lastPlayDay = DateTime.Now.Day;
        }

        if (PlayerPrefs.HasKey("lastPlayHour"))
        {
            lastPlayHour = PlayerPrefs.GetInt("lastPlayHour");
        }
        else
        {
            lastPlayHour = DateTime.Now.Hour;
        }

        if (PlayerPrefs.HasKey("lastPlayMinute"))
        {
            lastPlayMinute = PlayerPrefs.GetInt("lastPlayMinute");
        }
        else
        {
            lastPlayMinute = DateTime.Now.Minute;
        }

        if (PlayerPrefs.HasKey("lastPlaySecond"))
        {
            lastPlaySecond = PlayerPrefs.GetInt("lastPlaySecond");
        }
        else
        {
            lastPlaySecond = DateTime.Now.Second;
        }
    }

    public void SaveTime()
    {
        lastPlayYear = DateTime.Now.Year;
        lastPlayMonth = DateTime.Now.Month;
        lastPlayDay = DateTime.Now.Day;
        lastPlayHour = DateTime.Now.Hour;
        lastPlayMinute = DateTime.Now.Minute;
        lastPlaySecond = DateTime.Now.Second;

        PlayerPrefs.SetInt("lastPlayYear", lastPlayYear);
        PlayerPrefs.SetInt("lastPlayMonth", lastPlayMonth);
        PlayerPrefs.SetInt("lastPlayDay", lastPlayDay);
        PlayerPrefs.SetInt("lastPlayHour", lastPlayHour);
        PlayerPrefs.SetInt("lastPlayMinute", lastPlayMinute);
        PlayerPrefs.SetInt("lastPlaySecond", lastPlaySecond);
        PlayerPrefs.Save();
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // Only the move into pause saves; resuming leaves the stored time as it is, and the reward
        // is computed only in Start.
        if(pauseStatus)
        {
            SaveTime();
        }
    }

    public void ClaimEarnedMoneyPopup()
    {
        SFXManager.instance.ui_click.Play();

        earnedMoneyPopup.SetActive(false);
        // Pays whatever currentEarnedMoney holds, which is already tripled if Get3x ran.
        GameManager.instance.GetEarnedCoin(currentEarnedMoney);
    }

    public void ShowVideoOfflineEarning()
    {
        SFXManager.instance.ui_click.Play();

        if (Advertisement.IsReady("rewardedVideo"))
        {
            // No skin is rewarded, so the skin ID is -1; the ad callback triples the earnings while
            // this popup is open.
            StartCoroutine(UnityAds.instance.ShowAd("rewardedVideo", -1));
        }
    }

    public void Get3x()
    {
        x3Button.SetActive(false);

        earnedMoneyText.transform.DOScale(1.5f, 0.5f).OnComplete(() =>
        {
            earnedMoneyText.transform.DOScale(1, 0.1f);
        });

        // Counts the displayed value up to triple over 0.5 s, while currentEarnedMoney holds the
        // triple at once, so a claim during the count pays it in full. Hiding x3Button first keeps
        // it from being tripled twice.
        int shownMoney = currentEarnedMoney;
        currentEarnedMoney *= 3;
        DOTween.To(() => shownMoney, x => shownMoney = x, currentEarnedMoney, 0.5f).OnUpdate(() =>
        {
            earnedMoneyText.text = shownMoney.ToString();
        });
    }
}
