/*
 * Drives the game's menu UI as a scene-wide singleton. It switches panels between the start,
 * gameplay, level-complete and game-over states in response to button callbacks and EventManager
 * events, and it toggles popups and settings. It also runs DOTween camera animations that carry
 * the view down to a 3D skin menu and back. The sound setting is saved in PlayerPrefs and restored
 * in Awake, before Start subscribes to the finish event. Card buttons spend coins through
 * GameManager and then recheck which cards are affordable. The second-chance flow chains a
 * countdown, an optional rewarded ad and a resume countdown that notifies the player, level and
 * obstacle managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Assets.Scripts.GameAssets;

using DG.Tweening;

using FantomLib;

using JalroTra.Haptic;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

public class MenuManager : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake, so whichever MenuManager awakens last is the one other scripts reach
    /// through this field.
    /// </summary>
    public static MenuManager instance;

    [SerializeField]
    private YesNoDialogController rateUsDialog;

    /// <summary>
    /// Records which card button was pressed last; each of the four card handlers sets it just
    /// before calling BuyCards.
    /// </summary>
    public PowerButtons powerButtons;

    [SerializeField]
    private GameObject startPanel;
    [SerializeField]
    private GameObject gamePlayPanel;
    [SerializeField]
    private GameObject levelCompletePanel;
    [SerializeField]
    private GameObject gameOverPanel;
    [SerializeField]
    private RectTransform skinPanel;
    [SerializeField]
    private GameObject skinPanel3D;
    [SerializeField]
    public GameObject secondChancePanel;
    [SerializeField]
    private GameObject settingsPopup;
    [SerializeField]
    private GameObject shopPopup;
    [SerializeField]
    private GameObject noAdsPopup;
    [SerializeField]
    private Image settingsPanelCloseFade;

    [Header("ButtonsPanels")]
    [SerializeField]
    private RectTransform mainButtonsPanel;
    [SerializeField]
    private RectTransform specesButtonsPanel;
    [SerializeField]
    private Button playNextLevel;

    [Header("ButtonsIcons")]
    [SerializeField]
    private Image soundIcon;
    [SerializeField]
    private Sprite soundIconEnable;
    [SerializeField]
    private Sprite soundIconDisable;
    [SerializeField]
    private Image vibrationIcon;
    [SerializeField]
    private Sprite vibrationIconEnable;
    [SerializeField]
    private Sprite vibrationIconDisable;
    [SerializeField]
    private Sprite cardsIconEnable;
    [SerializeField]
    private Sprite cardsIconDisable;
    [SerializeField]
    private RectTransform settingsButtonIcon;

    [SerializeField]
    private Image socialIcon;
    [SerializeField]
    private List<Sprite> socialButtonIcons;
    private int socialButtonIconsID = 1;
    private Sequence social;
    private Sequence socialIconSeq;
    private Sequence socialIconRotate;
    /// <summary>
    /// Kept in step with AudioListener volume and the "sound" PlayerPrefs key by SetSound.
    /// </summary>
    public bool sound = true;
    public bool vibration = true;

    [Header(" ")]
    [SerializeField]
    private GameObject cardPrefab;
    [SerializeField]
    private RectTransform cardPivot;
    [Header(" ")]
    [SerializeField]
    private GameObject cardsPanelDependsLines;
    [SerializeField]
    private RectTransform dependSpeedLine;
    [SerializeField]
    private RectTransform dependPowerLine;

    /// <summary>
    /// Each popup flag is flipped by its button handler, so a second press closes the popup;
    /// AndroidBackButton also reads and clears these flags.
    /// </summary>
    private bool noAdsOpen;
    private bool shopPanelOpen;
    private bool settingsPanelOpen;
    private bool skinMenuOpen;
    private bool socialPanelOpen;
    /// <summary>
    /// Cleared by the social coroutines before they open a link, and set by OnApplicationPause
    /// during their one-second wait.
    /// </summary>
    private bool leftApp;

    [Header(" ")]
    [SerializeField, Range(0.1f, 3)]
    private float skinPanelSpeed;

    [Header(" ")]
    [SerializeField]
    private float mainCameraPositionYInSkinMenu;
    /// <summary>
    /// Captured in Awake before any tween moves the camera; OnSkinMenuClose returns the camera to
    /// this height.
    /// </summary>
    private float mainCameraStartPositionY;
    /// <summary>
    /// Computed in Awake as the skin-menu camera height minus 0.9, so a target of 10 places the 3D
    /// skin display at Y 9.1, just below where the camera stops.
    /// </summary>
    public float skin3DTargetPosition;

    [SerializeField]
    private AnimationCurve curveIn;
    [SerializeField]
    private AnimationCurve curveOut;
    /// <summary>
    /// Kept in a field so OnSkinMenuClose can kill the opening animation if the menu is closed
    /// before it finishes.
    /// </summary>
    private Sequence cameraMove;

    [Header("Second Chance")]
    [SerializeField]
    private GameObject secondChanceVideoPanel;
    [SerializeField]
    private Image secondChanceTimerImage;
    [SerializeField]
    private Text secondChancePlayTimer;
    [SerializeField]
    private Text secondChanceTimerText;
    [SerializeField]
    private GameObject noThanksButton;
    /// <summary>
    /// Kept in a field so ShowSecondChanceVideo can pause, resume or kill the countdown, and
    /// StopSecondChance can kill it.
    /// </summary>
    private Sequence seconChanceSequence;

    public enum PowerButtons {
        Speed,
        Power,
        Money,
        Specs
    }

    /// <summary>
    /// The order matters here: the layout is adjusted first, Load then restores sound, which needs
    /// the icon references, and the camera start height is read before any tween can move the
    /// camera.
    /// </summary>
    private void Awake () {

        instance = this;

        ChackResolution();

        Load();

        skin3DTargetPosition = mainCameraPositionYInSkinMenu - 0.9f;

        mainCameraStartPositionY = Camera.main.transform.position.y;
        skinPanel3D.transform.position = new Vector3( Camera.main.transform.position.x,
                                                      skin3DTargetPosition,
                                                      skinPanel3D.transform.position.z);
    }

    /// <summary>
    /// Registers for EventManager.OnFinish and shows only the start panel, then marks the card
    /// buttons affordable or not for the current coin count.
    /// </summary>
    private void Start () {

        EventManager.OnFinish += OnFinish;

        startPanel.SetActive(true);
        gamePlayPanel.SetActive(false);
        gameOverPanel.SetActive(false);

        IsCardsAvailble();
    }

    /// <summary>
    /// Escape is routed to the back-button handler, and each primary click or touch is passed to
    /// SkinMenuRay, which ignores it unless the skin panel is showing.
    /// </summary>
    private void Update () {

        if (Input.GetKeyDown(KeyCode.Escape))
            AndroidBackButton();

        if (Input.GetMouseButtonDown(0))
            SkinMenuRay(Input.mousePosition);
    }

    /// <summary>
    /// Picks a layout from the height-to-width ratio, 1/aspect. A 1080x1920 screen gives 1.78 and
    /// the tallest lines (260). A 1920x1080 screen gives 0.5625 and 190. A 2400x1080 screen gives
    /// 0.45, which locks the orientation to LandscapeLeft, shifts the buttons 28 units and uses
    /// 160.
    /// </summary>
    private void ChackResolution () {

        if ((1f / Camera.main.aspect) < 0.5f) {

            Screen.orientation = ScreenOrientation.LandscapeLeft;
            mainButtonsPanel.anchoredPosition = new Vector2(28, mainButtonsPanel.anchoredPosition.y);
            dependSpeedLine.sizeDelta = new Vector2(dependSpeedLine.sizeDelta.x, 160);
            dependPowerLine.sizeDelta = new Vector2(dependPowerLine.sizeDelta.x, 160);

        } else if ((1f / Camera.main.aspect) < 0.74f) {

            mainButtonsPanel.anchoredPosition = new Vector2(0, mainButtonsPanel.anchoredPosition.y);
            dependSpeedLine.sizeDelta = new Vector2(dependSpeedLine.sizeDelta.x, 190);
            dependPowerLine.sizeDelta = new Vector2(dependPowerLine.sizeDelta.x, 190);

        } else {

            mainButtonsPanel.anchoredPosition = new Vector2(0, mainButtonsPanel.anchoredPosition.y);
            dependSpeedLine.sizeDelta = new Vector2(dependSpeedLine.sizeDelta.x, 260);
            dependPowerLine.sizeDelta = new Vector2(dependPowerLine.sizeDelta.x, 260);
        }
    }

    /// <summary>
    /// After a completed level, the player reset is hidden behind a 0.3 s fade to opaque and a 0.3
    /// s fade back, with the panels swapped and OnPlay fired in between. Otherwise the panels swap
    /// and OnPlay fires at once.
    /// </summary>
    public void PlayGame () {

        SFXManager.instance.ui_click.Play();

        Analytics.instance.LevelStart(LevelManager.instance.currentLevel);

        // Disabled so that repeated taps cannot start the level again; OnFinish turns it back on.
        playNextLevel.interactable = false;

        print(" PLAY GAME ");

        Sequence mySequence = DOTween.Sequence();

        if (LevelManager.instance.onLevelComplete) {

            mySequence.Append(PlayerController.instance.fade.DOFade(1, 0.3f));
            mySequence.AppendCallback(() => {

                PlayerController.instance.cube.gameObject.SetActive(false);
                // Running tweens on the player transform are killed first so they cannot overwrite
                // the rotation and position that are reset next.
                PlayerController.instance.transform.DOKill();
                PlayerController.instance.transform.eulerAngles = Vector3.zero;
                PlayerController.instance.transform.localPosition = new Vector3(0, 0, 6.6f);
                PlayerController.instance.cube.gameObject.SetActive(true);

                startPanel.SetActive(false);
                gamePlayPanel.SetActive(true);
                specesButtonsPanel.gameObject.SetActive(false);
                cardsPanelDependsLines.SetActive(false);
                levelCompletePanel.SetActive(false);

                EventManager.CallOnPlay();


            });
            mySequence.Append(PlayerController.instance.fade.DOFade(0, 0.3f)).OnComplete(() => {

            });
        } else {

            startPanel.SetActive(false);
            gamePlayPanel.SetActive(true);
            specesButtonsPanel.gameObject.SetActive(false);
            cardsPanelDependsLines.SetActive(false);
            levelCompletePanel.SetActive(false);

            EventManager.CallOnPlay();
        }
    }

    /// <summary>
    /// Returns to the start panel with the card buttons visible, and rechecks affordability because
    /// the coin count may have changed during the run.
    /// </summary>
    public void OnGameOver () {

        startPanel.SetActive(true);
        gamePlayPanel.SetActive(false);
        specesButtonsPanel.gameObject.SetActive(true);
        cardsPanelDependsLines.SetActive(true);

        IsCardsAvailble();
    }

    /// <summary>
    /// Handler for EventManager.OnFinish: shows the level-complete panel and the card buttons, and
    /// lets the next-level button be pressed again.
    /// </summary>
    void OnFinish () {

        playNextLevel.interactable = true;

        gamePlayPanel.SetActive(false);
        levelCompletePanel.SetActive(true);
        specesButtonsPanel.gameObject.SetActive(true);
        cardsPanelDependsLines.SetActive(true);

        IsCardsAvailble();
    }

    /// <summary>
    /// The level is advanced before PlayGame, so the analytics call inside PlayGame reports the new
    /// level number.
    /// </summary>
    public void PlayNextLevel () {

        LevelManager.instance.GoToNextLevel();

        PlayGame();
    }

    #region ButtonsClick

    /// <summary>
    /// The button grows to 1.1 here, and OnButtonPointerUp scales it back to 1 when the pointer is
    /// released.
    /// </summary>
    public void OnNoAdsButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        noAdsOpen = !noAdsOpen;

        if (noAdsOpen)
            noAdsPopup.SetActive(true);
        else
            CloseNoAds();
    }

    void CloseNoAds () {

        noAdsPopup.SetActive(false);
    }

    public void OnShopButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        shopPanelOpen = !shopPanelOpen;

        if (shopPanelOpen) {

            // The coin count for the shop is worked out before the popup becomes visible.
            ShopManager.instance.CountGetableCoins();
            shopPopup.SetActive(true);

        } else
            CloseShop();
    }

    void CloseShop () {

        shopPopup.SetActive(false);
    }

    public void OnSettingsButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        settingsPanelOpen = !settingsPanelOpen;

        if (settingsPanelOpen)
            settingsPopup.SetActive(true);
        else
            CloseSettings();
    }

    void CloseSettings () {

        settingsPopup.SetActive(false);
    }

    public void OnSoundButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        sound = !sound;
        SetSound(sound);
    }

    /// <summary>
    /// Sets the field, mutes or unmutes audio by setting the volume to 0 or 1, swaps the icon at
    /// native size, and writes 0 or 1 to the "sound" key with an immediate save.
    /// </summary>
    void SetSound (bool sound) {
        this.sound = sound;
        if (!sound) {

            AudioListener.volume = 0;
            soundIcon.sprite = soundIconDisable;
            soundIcon.SetNativeSize();

            PlayerPrefs.SetInt("sound", 0);
            PlayerPrefs.Save();

        } else {

            AudioListener.volume = 1;
            soundIcon.sprite = soundIconEnable;
            soundIcon.SetNativeSize();

            PlayerPrefs.SetInt("sound", 1);
            PlayerPrefs.Save();
        }
    }

    public void OnVibrationButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        vibration = !vibration;
        // When vibration is turned on, a light haptic impact plays as feedback for the change.
        if (vibration) {
            HapticManager.Impact(ImpactFeedback.Light);
            vibrationIcon.sprite = vibrationIconEnable;
            vibrationIcon.SetNativeSize();
        } else {
            vibrationIcon.sprite = vibrationIconDisable;
            vibrationIcon.SetNativeSize();
        }
    }

    /// <summary>
    /// Unlike the other buttons, this one plays the click sound but gets no scale animation.
    /// </summary>
    public void OnSkinButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();

        skinMenuOpen = !skinMenuOpen;

        if (skinMenuOpen)
            OnSkinMenuOpen();
        else
            OnSkinMenuClose();
    }

    public void OnSpeedButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        powerButtons = PowerButtons.Speed;

        BuyCards(button);
    }

    public void OnPowerButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        powerButtons = PowerButtons.Power;

        BuyCards(button);
    }

    public void OnMoneyButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        powerButtons = PowerButtons.Money;

        BuyCards(button);
    }

    public void OnSpecsButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        powerButtons = PowerButtons.Specs;

        BuyCards(button);
    }

    public void OnButtonPointerUp (RectTransform button) {

        button.DOScale(1, 0.1f);
    }

    /// <summary>
    /// The button must carry a CardsController, and nothing happens if it is marked unavailable.
    /// The new card is first parented to the button so a zero anchored position centres it there,
    /// then moved under cardPivot. Because SetParent keeps world position by default, the card
    /// starts over the button before CardsMove animates it. Coins are paid only for cards that do
    /// not depend on the level.
    /// </summary>
    void BuyCards (RectTransform button) {

        CardsController currentCard = button.GetComponent<CardsController>();
        if (!currentCard.available)
            return;

        GameObject card = Instantiate(cardPrefab);
        RectTransform rt = card.GetComponent<RectTransform>();
        card.transform.SetParent(button);
        rt.anchoredPosition3D = Vector3.zero;
        rt.localScale = new Vector3(1, 1, 1);
        rt.SetParent(cardPivot);

        card.GetComponent<CardsMove>().Move();

        if (!currentCard.dependsOnLevel)
            GameManager.instance.PayCoins(currentCard.cost);

        currentCard.BuyCard();

        IsCardsAvailble();
    }

    /// <summary>
    /// Marks each active CardsController in the scene, except the one named "Spec", as available
    /// when its cost is at most the coin count. With 100 coins, a cost of 100 is available and a
    /// cost of 101 is not. PowerManager then refreshes its card settings.
    /// </summary>
    public void IsCardsAvailble () {

        List<CardsController> card = new List<CardsController>();

        card.AddRange(FindObjectsOfType<CardsController>());

        for (int i = 0; i < card.Count; i++) {

            if (card[i].gameObject.name == "Spec")
                continue;

            print(card[i].gameObject.name);
            if (card[i].cost <= GameManager.instance.coins)
                card[i].Available();
            else
                card[i].Unavailable();
        }

        PowerManager.instance.CardsSettings();
    }

    #endregion

    #region Skin Menu

    /// <summary>
    /// With speed s and target height H, the camera eases to 0.3H over s and then jumps almost
    /// instantly, over s/300, to 0.995H. At that moment fog is turned off, the roads are deleted
    /// and the skin panel is shown. The camera then eases to H over 6s. The field of view goes to
    /// 30 over the first s and drops to 5 right at time s. For s = 1 the whole move takes about 7
    /// seconds.
    /// </summary>
    void OnSkinMenuOpen () {

        SFXManager.instance.ui_click.Play();

        skinPanel3D.SetActive(true);
        skinPanel3D.transform.position = new Vector3(Camera.main.transform.position.x,
                                                skin3DTargetPosition,
                                                skinPanel3D.transform.position.z);

        startPanel.SetActive(false);
        specesButtonsPanel.gameObject.SetActive(false);
        cardsPanelDependsLines.SetActive(false);

        cameraMove = DOTween.Sequence();

        cameraMove.Append(
            Camera.main.transform.DOMoveY(mainCameraPositionYInSkinMenu * 0.3f, skinPanelSpeed).SetEase(Ease.InQuint))
            .Append(Camera.main.transform.DOMoveY(mainCameraPositionYInSkinMenu * 0.995f, skinPanelSpeed / 300).SetEase(Ease.Linear).OnComplete(() => {
                RenderSettings.fog = false;
                RoadController.instance.DeleteAllRoads();
                skinPanel.gameObject.SetActive(true);
            }))
            .Append(Camera.main.transform.DOMoveY(mainCameraPositionYInSkinMenu, skinPanelSpeed * 6).SetEase(Ease.OutQuint));
        cameraMove.Insert(0, Camera.main.DOFieldOfView(30, skinPanelSpeed).SetEase(Ease.Linear));
        cameraMove.Insert(skinPanelSpeed, Camera.main.DOFieldOfView(5, skinPanelSpeed / 300).SetEase(Ease.Linear));   
    }

    /// <summary>
    /// Kills the opening sequence so it stops moving the camera, restores fog and roads, and
    /// returns the camera to its start height with a field of view of 35. The menu panels come back
    /// only when the camera move completes.
    /// </summary>
    void OnSkinMenuClose () {

        SFXManager.instance.ui_click.Play();

        skinPanel.gameObject.SetActive(false);

        cameraMove.Kill();
        RenderSettings.fog = true;

        RoadController.instance.CreateFirstRoads();

        Camera.main.transform.DOMoveY(mainCameraStartPositionY, skinPanelSpeed)
            .SetEase(Ease.OutCubic)
            .OnComplete(() => {
                skinPanel3D.SetActive(false);
                startPanel.SetActive(true);
                specesButtonsPanel.gameObject.SetActive(true);
                cardsPanelDependsLines.SetActive(true);
            });

        Camera.main.DOFieldOfView(35, skinPanelSpeed).SetEase(Ease.OutCubic);
    }

    void SkinMenuRay (Vector3 mousePosition) {

        // Clicks are ignored unless the skin panel is showing and the skin popup is closed.
        if (!skinPanel.gameObject.activeInHierarchy || SkinManager.instance.skinPopup.activeInHierarchy)
            return;

        Ray ray = Camera.main.ScreenPointToRay(mousePosition);

        RaycastHit hit;

        // A hit within 100 units selects the skin named by the SkinID component on the hit
        // transform. A miss closes the skin menu and clears skinMenuOpen, so the next skin button
        // press opens the menu again.
        if (Physics.Raycast(ray, out hit, 100)) {

            SkinManager.instance.SelectSkin(hit.transform.GetComponent<SkinID>().ID);

        } else {

            skinMenuOpen = false;
            OnSkinMenuClose();
        }
    }

    #endregion

    /// <summary>
    /// Closes at most one thing per press, checking in this order: settings, shop, no-ads, skin
    /// popup, skin panel, new-skin popup. The click sound plays even when nothing is open.
    /// </summary>
    void AndroidBackButton () {

        SFXManager.instance.ui_click.Play();

        if (settingsPanelOpen) {

            settingsPanelOpen = false;
            CloseSettings();

        } else if (shopPanelOpen) {

            shopPanelOpen = false;
            CloseShop();

        } else if (noAdsOpen) {

            noAdsOpen = false;
            CloseNoAds();

        } else if (SkinManager.instance.skinPopup.active) {

            SkinManager.instance.ClosePopup();

        } else if (skinPanel.gameObject.active) {

            skinMenuOpen = false;
            OnSkinMenuClose();

        } else if (SkinManager.instance.newSkinPopup.active) {

            SkinManager.instance.CloseNewSkinPopup();
        }

    }

    /// <summary>
    /// Does nothing when the key is missing, and stored values other than 0 and 1 are ignored; in
    /// both cases sound stays at its default and the icon keeps the sprite set in the scene.
    /// </summary>
    void Load () {

        if (PlayerPrefs.HasKey("sound")) {

            if (PlayerPrefs.GetInt("sound") == 1)
                SetSound(true);

            else if (PlayerPrefs.GetInt("sound") == 0)
                SetSound(false);
        }
    }

    public void CloseWithFade () {

    }

    #region Social

    public void OnPrivacyPolicy (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        Application.OpenURL("http://studio.example/privacy_policy/boundrunner_privacy_policy.html");
    }

    public void OnFacebookButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        StartCoroutine(OpenFacebookPage());
    }

    public void OnInstagramButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        StartCoroutine(OpenInstagramPage());
    }

    public void OnTwetterButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();
        button.DOScale(1.1f, 0.1f);

        StartCoroutine(OpenTwitterPage());
    }

    /// <summary>
    /// The app link and the web link are both opened, then the coroutine waits one real-time
    /// second, unaffected by Time.timeScale. If OnApplicationPause ran during the wait, the flag is
    /// just cleared; otherwise the web link is opened again.
    /// </summary>
    IEnumerator OpenFacebookPage () {

        leftApp = false;

        Application.OpenURL("fb://page/0000000000000000");
        Application.OpenURL("https://facebook.com/examplestudio/");

        yield return new WaitForSecondsRealtime(1);

        if (leftApp)
            leftApp = false;
        else
            Application.OpenURL("https://facebook.com/examplestudio/");
    }

    IEnumerator OpenInstagramPage () {

        leftApp = false;

        Application.OpenURL("instagram://user?username=examplestudiogames");
        Application.OpenURL("https://instagram.com/examplestudiogames/");

        yield return new WaitForSecondsRealtime(1);

        if (leftApp)
            leftApp = false;
        else
            Application.OpenURL("https://instagram.com/examplestudiogames/");
    }

    IEnumerator OpenTwitterPage () {

        leftApp = false;

        Application.OpenURL("twitter://user?user_id=0000000000");
        Application.OpenURL("https://twitter.com/examplestudio");

        yield return new WaitForSecondsRealtime(1);

        if (leftApp)
            leftApp = false;
        else
            Application.OpenURL("https://twitter.com/examplestudio");
    }

    /// <summary>
    /// Sets the flag on both pause and resume, because pauseStatus is not checked.
    /// </summary>
    void OnApplicationPause (bool pauseStatus) {

        leftApp = true;
    }

    #endregion

    #region Second Chance

    /// <summary>
    /// Resets the fill and the panels, then counts an integer from 3 down to 0 over 3 seconds
    /// alongside a fill draining from 1 to 0. The no-thanks button appears once the value reaches
    /// 2, and the label shows the current value. When the countdown ends without being killed,
    /// StopSecondChance ends the run.
    /// </summary>
    public void OpenSecondChance () {

        secondChanceTimerImage.fillAmount = 1;

        noThanksButton.SetActive(false);

        secondChanceVideoPanel.SetActive(true);
        secondChancePlayTimer.gameObject.SetActive(false);
        secondChancePanel.SetActive(true);

        int timer = 3;

        seconChanceSequence = DOTween.Sequence();

        seconChanceSequence.Append(DOTween.To(() => timer, x => timer = x, 0, 3)
                                          .OnUpdate(() => {

                                              if (timer == 2)
                                                  noThanksButton.SetActive(true);
                                              secondChanceTimerText.text = timer.ToString();

                                          }))
                           .Join(secondChanceTimerImage.DOFillAmount(0, 3))
                           .OnComplete(StopSecondChance);

    }

    public void ShowSecondChanceVideo () {

        SFXManager.instance.ui_click.Play();

        // The countdown is paused first. If the "rewardedVideo" placement is ready, the countdown
        // is killed so it cannot end the game during the ad; otherwise it resumes where it
        // stopped.
        seconChanceSequence.Pause();

        if (Advertisement.IsReady("rewardedVideo")) {

            seconChanceSequence.Kill();
            StartCoroutine(UnityAds.instance.ShowAd("rewardedVideo", -1));
            
        } else {
            seconChanceSequence.Play();
        }
    }

    /// <summary>
    /// Switches from the ad prompt to a second 3-to-0 countdown over 3 seconds. When it finishes,
    /// the panel is hidden and the player, level and obstacle managers are told to resume.
    /// </summary>
    public void PlaySecondChance () {

        secondChanceVideoPanel.SetActive(false);
        secondChancePlayTimer.gameObject.SetActive(true);

        int timer = 3;

        DOTween.To(() => timer, x => timer = x, 0, 3)
                                          .OnUpdate(() => {

                                              secondChancePlayTimer.text = timer.ToString();


                                          }).OnComplete(() => {

                                              secondChancePanel.SetActive(false);

                                              PlayerController.instance.SecondChancePlay();
                                              LevelManager.instance.SecondChancePlay();
                                              ObstacleGenerator.instance.SecondChancePlay();

                                          });
    }

    /// <summary>
    /// Hides the panel and kills the countdown, then calls LevelManager.SecondChancePlay before
    /// firing OnGameOver.
    /// </summary>
    public void StopSecondChance () {

        secondChancePanel.SetActive(false);

        seconChanceSequence.Kill();

        LevelManager.instance.SecondChancePlay();

        EventManager.CallOnGameOver();
    }

    #endregion

    #region Rate Us

    public void OnRateUsButton (RectTransform button) {

        SFXManager.instance.ui_click.Play();

        // The null check lets this run from code with no button; a pressed button is also scaled
        // up to 1.1 over 0.2 s.
        if (button != null)
            button.DOScale(1.1f, 0.2f);

        print("OnRateUsButton");

        rateUsDialog.Show();
    } 

    /// <summary>
    /// Opens the game's store page in the external browser or store app.
    /// </summary>
    public void OnRateUsDialogYes () { 

        Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.boundrunner");
    }

    #endregion

}
