/*
 * Tracks player progress counters, persists them in PlayerPrefs, and unlocks skins when each
 * skin's challenge is met. Start loads the counters, with CheckDate possibly adding a play day,
 * then runs every challenge, reselects the saved skin and subscribes to play and level-complete
 * events. Each counter method increments, saves, then reruns ChallengeAll. ChallengeAll routes
 * every locked skin by ID to a ChallengeN method, which computes a progress fraction and hands it
 * to CheckChallenge. Other scripts such as UnityAds reach this manager through the static instance
 * set in Awake.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class SkinManager : MonoBehaviour
{
    #region Variables


	/// <summary>
	/// Assigned in Awake, so it holds the most recently awakened SkinManager.
	/// </summary>
	public static SkinManager instance;
	//SKINS
	
	[SerializeField] private List<SkinID> skins;
	[SerializeField] public float skinOpenSpeed;
	[SerializeField] public float skinOpenSize;
	
	
	//POPUP
	[Header("Skin Popup")]
	[SerializeField] public GameObject skinPopup;
	/// <summary>
	/// Popup widgets written by every ChallengeN call. Because they are shared, after ChallengeAll
	/// they show the last locked skin processed, until GeneratePopup reruns Challenge for the
	/// chosen skin.
	/// </summary>
	[SerializeField] private Image skinPopupIcon;
	[SerializeField] private Text challengeText;
	[SerializeField] private Text challengeValue;
	[SerializeField] private Image skinPopupBarFill;
	[SerializeField] private Text rewardVideoCount;
	
	//NEW SKIN STICKER
	
	[Header("New Skin Sticker")]
	[SerializeField] private RectTransform newSkinSticker;
	[SerializeField] private Image newSkinStickerIcon;
	
	
	
	//NEW SKIN POPUP 
	[Header("New Skin Popup ")]
	[SerializeField] public GameObject newSkinPopup;
	[SerializeField] private Image newSkinPopupIcon;
	[SerializeField] private Text newSkinPopupTarget;
	
	//COLORS
	[Header(" ")]
	[SerializeField] public Color selectedSkinBarColor;
	[SerializeField] public Color unselectedSkinBarColor;

	/// <summary>
	/// Counters compared against each skin's value, loaded in LoadPlayerPrefs and saved under their
	/// own keys when incremented; playedDaysCount uses the key days.
	/// </summary>
	[Header(" ")]
	public int playedGamesCount; 
	public int hitsCount;
	public int playedDaysCount;
	public int flipCount;
	public int weaponsCount;
	
	/// <summary>
	/// Parts of the last play date, kept only so CheckDate can detect a new calendar day.
	/// </summary>
	private int lastPlayday;
	private int lastPlayMonth;
	private int lastPlayYear;
	/// <summary>
	/// Set when a skin unlocks with reward videos still owed; OnGameOver shows the new-skin popup
	/// while it is true and CloseNewSkinPopup clears it.
	/// </summary>
	private bool newSkin;
	/// <summary>
	/// Skin whose locked popup was last opened; RewardingSkin credits a finished rewarded video to
	/// it.
	/// </summary>
	private SkinID skinForReward;

	#endregion
   
	/// <summary>
	/// Awake runs before any Start, so instance exists before Start methods use it.
	/// </summary>
	private void Awake()
	{
		instance = this;
	}
	
	// Use this for initialization.
	void Start ()
	{
		// Counters must load first, because LoadSkin runs ChallengeAll against them.
		LoadPlayerPrefs();
		LoadSkin();
		// After this, every play and level-complete event re-evaluates the locked skins.
		EventManager.OnPlay += PlayedGamesCount;
		EventManager.OnLevelComplete += ChallengeAll;
	}
	
	// Update is called once per frame.
	void Update () {
	
	}

	/// <summary>
	/// Selects and saves the skin with this ID if it is unlocked, otherwise opens its challenge
	/// popup; every other skin is unselected either way. An ID that matches no skin unselects all
	/// of them and saves nothing.
	/// </summary>
	public void SelectSkin(int skinID)
	{
		SFXManager.instance.ui_click.Play();
		
		for (int i = 0; i < skins.Count; i++)
		{
			if(skins[i].ID == skinID)
			{
				if (skins[i].unlocked)
				{
					skins[i].Select();
					PlayerPrefs.SetInt("selected",skinID);
					PlayerPrefs.Save();
				}
					
				else GeneratePopup(skins[i]);
				
			}
			else skins[i].Unselect();
		}

	}

	/// <summary>
	/// Refreshes challenges, then reselects the saved skin, falling back to ID 1 when nothing is
	/// saved. If the saved skin is locked, this opens its popup.
	/// </summary>
	private void LoadSkin()
	{
		ChallengeAll();
		if(PlayerPrefs.HasKey("selected")) SelectSkin(PlayerPrefs.GetInt("selected"));
		else SelectSkin(1);
	}


	/// <summary>
	/// Challenge fills the popup for this skin. If that unlocks a skin with zero reward videos,
	/// CheckChallenge hides the popup again at once. skinForReward records the skin so a finished
	/// rewarded video credits it.
	/// </summary>
	private void GeneratePopup(SkinID skin)
	{
		skinPopup.SetActive(true);
		Challenge(skin);
		challengeText.text = skin.challengeText;
		skinForReward = skin;
	}

	/// <summary>
	/// Opening a locked skin's popup unselected every other skin, so LoadSkin restores the saved
	/// selection.
	/// </summary>
	public void ClosePopup()
	{
		SFXManager.instance.ui_click.Play();
		skinPopup.SetActive(false);
		LoadSkin();
	}

	/// <summary>
	/// Only locked skins are checked, so an unlocked skin is not processed again.
	/// </summary>
	public void ChallengeAll()
	{
		
		for (int i = 0; i < skins.Count; i++)
		{
			if (!skins[i].unlocked)
			{
				Challenge(skins[i]);
			}
		}
	}

	/// <summary>
	/// Dispatches on IDs 1 to 9; any other ID does nothing.
	/// </summary>
	private void Challenge(SkinID skin)
	{	
		if (skin.ID == 1) 
			Challenge1(skin);
		
		if (skin.ID == 2) 
			Challenge2(skin);
		
		if (skin.ID == 3) 
			Challenge3(skin);
		
		if (skin.ID == 4) 
			Challenge4(skin);
		
		if (skin.ID == 5) 
			Challenge5(skin);
		
		if (skin.ID == 6) 
			Challenge6(skin);
		
		if (skin.ID == 7) 
			Challenge7(skin);
		
		if (skin.ID == 8) 
			Challenge8(skin);
		
		if (skin.ID == 9) 
			Challenge9(skin);
	}

	/// <summary>
	/// A full bar, so skin 1 unlocks the first time it is challenged.
	/// </summary>
	private void Challenge1(SkinID skin)
	{
		float barFill = 1;
		CheckChallenge(skin,barFill);
	}
	
	/// <summary>
	/// Casting to float avoids integer division: 3 games against a value of 10 gives 0.3 and the
	/// text 3/10, not 0.
	/// </summary>
	private void Challenge2(SkinID skin)
	{
		float barFill =  (float)playedGamesCount / skin.value;
		challengeValue.text = playedGamesCount + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}
	
	private void Challenge3(SkinID skin)
	{
		// Progress is LevelManager's current level against the skin's target value.
		float barFill = (float)LevelManager.instance.currentLevel / skin.value;
		challengeValue.text = LevelManager.instance.currentLevel + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}

	private void Challenge4(SkinID skin)
	{
		float barFill = (float)hitsCount / skin.value;
		challengeValue.text =  hitsCount + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}
	
	private void Challenge5(SkinID skin)
	{
		float barFill = (float)playedDaysCount / skin.value;
		challengeValue.text = playedDaysCount + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}
	
	
	private void Challenge6(SkinID skin)
	{
		float barFill = (float)flipCount / skin.value;
		challengeValue.text =  flipCount + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}
	
	private void Challenge7(SkinID skin)
	{
		float barFill =  (float)weaponsCount / skin.value;
		challengeValue.text = weaponsCount + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}
	
	private void Challenge8(SkinID skin)
	{
		// Progress follows GameManager's current coin total rather than a counter kept here.
		float barFill =  (float)GameManager.instance.coins / skin.value;
		challengeValue.text = GameManager.instance.coins+"/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
		
	}
	
	/// <summary>
	/// Measured on playedDaysCount, the same counter as skin 5, against this skin's own value.
	/// </summary>
	private void Challenge9(SkinID skin)
	{
		float barFill =  (float)playedDaysCount / skin.value;
		challengeValue.text = playedDaysCount + "/" + skin.value;
		skinPopupIcon.sprite = skin.icon;
		rewardVideoCount.text =skin.rewardVideoCount.ToString();
		CheckChallenge(skin,barFill);
	}


	/// <summary>
	/// Unlocks when barFill reaches 1 or the skin has zero reward videos left. With a zero count
	/// the popup closes and the skin is selected immediately. Otherwise the sticker animates and
	/// newSkin queues the popup for OnGameOver.
	/// </summary>
	private void CheckChallenge(SkinID skin,float barFill)
	{
		if (barFill >= 1||skin.rewardVideoCount == 0)
		{
			print(skin.ID);
			skin.UnLock();
			
			if (skin.rewardVideoCount == 0)
			{
				skinPopup.SetActive(false);
				SelectSkin(skin.ID);
			}
			else
			{
				NewSkinSticker(skin);
				NewSkinPopup(skin);
				
				newSkin = true;
			}
		}
		else
		{
			// Below the threshold the list bar scales barFill to a full width of 0.22 and keeps
			// its height; 0.5 gives a width of 0.11.
			skin.statusBar.size = new Vector2(barFill* 0.22f, skin.statusBar.size.y);
			skinPopupBarFill.fillAmount = barFill;
		}
	}


	/// <summary>
	/// Hooked to EventManager.OnPlay in Start. Each counter method keeps the same order: increment,
	/// save at once, then re-evaluate every locked skin.
	/// </summary>
	public void PlayedGamesCount()
	{
		playedGamesCount ++;
		PlayerPrefs.SetInt("playedGamesCount",playedGamesCount);
		PlayerPrefs.Save();
		ChallengeAll();
	} 
	
	public void HitsCount()
	{
		hitsCount ++;
		PlayerPrefs.SetInt("hitsCount",hitsCount);
		PlayerPrefs.Save();
		ChallengeAll();
	} 
	public void FlipCount()
	{
		flipCount ++;
		PlayerPrefs.SetInt("flipCount",flipCount);
		PlayerPrefs.Save();
		ChallengeAll();
	} 
	public void WeaponsCount()
	{
		weaponsCount ++;
		PlayerPrefs.SetInt("weaponsCount",weaponsCount);
		PlayerPrefs.Save();
		ChallengeAll();
		
	}


	/// <summary>
	/// Counts a new play day when at least one whole day has passed since the saved date, then
	/// stores today as the saved date. On first run the saved date defaults to today, so no day is
	/// added.
	/// </summary>
	private void CheckDate()
	{
		if (PlayerPrefs.HasKey("lastPlayYear"))
			lastPlayYear = PlayerPrefs.GetInt("lastPlayYear");
		else lastPlayYear = DateTime.Now.Year;
		
		if (PlayerPrefs.HasKey("lastPlayMonth"))
			lastPlayMonth = PlayerPrefs.GetInt("lastPlayMonth");
		else lastPlayMonth = DateTime.Now.Month;
		
		if (PlayerPrefs.HasKey("lastPlayday"))
			lastPlayday = PlayerPrefs.GetInt("lastPlayday");
		else lastPlayday = DateTime.Now.Day;
		
		
		// The saved date is midnight, so last play on the 5th and now the 6th at 00:30 gives Days
		// 1 and counts; any time on the same day gives Days 0.
		DateTime start = DateTime.Now;
		DateTime end = new DateTime(lastPlayYear,lastPlayMonth,lastPlayday);
		TimeSpan dif = start.Subtract(end);

		if (dif.Days > 0)
		{
			playedDaysCount ++;
			print(playedDaysCount);
		}

		lastPlayYear = DateTime.Now.Year;
		lastPlayMonth = DateTime.Now.Month;
		lastPlayday = DateTime.Now.Day;

		// Saved under days, the key LoadPlayerPrefs reads back.
		PlayerPrefs.SetInt("days",playedDaysCount);
		PlayerPrefs.SetInt("lastPlayYear",lastPlayYear);
		PlayerPrefs.SetInt("lastPlayMonth",lastPlayMonth);
		PlayerPrefs.SetInt("lastPlayday",lastPlayday);
		PlayerPrefs.Save();

	}
	
	/// <summary>
	/// A missing key leaves that field at its serialized value. CheckDate runs last, so it
	/// increments the loaded day count instead of being overwritten.
	/// </summary>
	private void LoadPlayerPrefs()
	{
		if(PlayerPrefs.HasKey("playedGamesCount"))
			playedGamesCount = PlayerPrefs.GetInt("playedGamesCount");
		if(PlayerPrefs.HasKey("hitsCount"))
			hitsCount = PlayerPrefs.GetInt("hitsCount");
		if(PlayerPrefs.HasKey("flipCount"))
			flipCount = PlayerPrefs.GetInt("flipCount");
		if(PlayerPrefs.HasKey("weaponsCount"))
			weaponsCount = PlayerPrefs.GetInt("weaponsCount");
		if(PlayerPrefs.HasKey("days"))
			playedDaysCount = PlayerPrefs.GetInt("days");
		
		CheckDate();
	}

	/// <summary>
	/// Moves the sticker out to 10 and back to 0 over 0.4 s, holds 1.5 s, then goes to 10 and off
	/// to -120 before hiding it, about 2.3 s in all.
	/// </summary>
	private void NewSkinSticker(SkinID skin)
	{
		newSkinSticker.gameObject.SetActive(true);
		newSkinStickerIcon.sprite = skin.icon;
		
		Sequence seq = DOTween.Sequence();
		seq.Append(newSkinSticker.DOAnchorPosX(10, 0.2f, false));
		seq.Append(newSkinSticker.DOAnchorPosX(0, 0.2f, false));
		seq.AppendInterval(1.5f);
		seq.Append(newSkinSticker.DOAnchorPosX(10, 0.2f, false));
		seq.Append(newSkinSticker.DOAnchorPosX(-120, 0.2f, false));
		seq.AppendCallback(() =>
		{
			newSkinSticker.gameObject.SetActive(false);
			
		});
	}

	/// <summary>
	/// Only fills the popup; OnGameOver makes it visible.
	/// </summary>
	private void NewSkinPopup(SkinID skin)
	{
		newSkinPopupIcon.sprite = skin.icon;
		newSkinPopupTarget.text = skin.challengeText;
	}

	/// <summary>
	/// Reruns challenges so end-of-game counters take effect, then shows the popup if a skin
	/// unlocked since it was last closed.
	/// </summary>
	public void OnGameOver()
	{
		ChallengeAll();
		if (newSkin)
			newSkinPopup.SetActive(true);	
			
	}

	/// <summary>
	/// newSkin clears only if the popup is currently active.
	/// </summary>
	public void CloseNewSkinPopup()
	{
		if (newSkinPopup.active)
		{
			newSkin = false;
			newSkinPopup.SetActive(false);
		}
	}


	/// <summary>
	/// The -1 skin ID is not used for the reward; UnityAds credits whichever popup is open when the
	/// ad finishes.
	/// </summary>
	public void ShowRewardVideo()
	{
		SFXManager.instance.ui_click.Play();
		if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
		{
			StartCoroutine(UnityAds.instance.ShowAd("rewardedVideo", -1));
		}
	}

	/// <summary>
	/// Called by UnityAds after a finished rewarded video while the skin popup is active; rerunning
	/// Challenge refreshes the popup and unlocks the skin if RewardSkin left a full bar or zero
	/// videos.
	/// </summary>
	public void RewardingSkin()
	{
		skinForReward.RewardSkin();
		Challenge(skinForReward);
	}


}
