/*
 * Runs a meter that, once full, arms a timed boost. AddPerfect raises fillAmount and animates the
 * bar; when an animation ends with fillAmount at 1 or more, Perfect sets the perfect flag and
 * zeroes fillAmount. StartPerfect spends the flag: it halves the shot interval, triples drive
 * speed, swaps the bullet and plays a 3-second sequence whose completion restores interval, speed
 * and bullet. Game over and finish both reach OnGameOver, which kills that sequence and restores
 * through EndPerfect instead.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using JalroTra.Haptic;
public class PerfectMode : MonoBehaviour
{
    public static PerfectMode instance;

    [SerializeField] private RectTransform perfectModeBar;
    [SerializeField] private Image perfectModeBarFill;
    [SerializeField] private RectTransform perfectBarFillPoint;
    [SerializeField] private float perfectLostCoefficient;
    [SerializeField] private float perfectAddCoefficient;
    [SerializeField] public float nearMissCoefficient;
    [SerializeField] private SpriteRenderer perfectAura;
    [SerializeField] private float perfectAuraSpeed;
    [SerializeField] private Image fade;
    [SerializeField] public GameObject perfectIconPrefab;
    [SerializeField] public Transform perfectBarPivot;
    [SerializeField] private Image perfectBarIcon;

    private float shotIntens;
    /// <summary>
    /// Logical meter value. The bar only follows it when a tween targets it, so after Perfect
    /// zeroes it the bar stays full until StartPerfect drains it.
    /// </summary>
    private float fillAmount;
    /// <summary>
    /// PlayerCollision destroys obstacles instead of losing while this is true, and
    /// PlayerController picks the shot sound from it.
    /// </summary>
    public bool perfect;
    private Sequence perfectSequence;

    private void Awake()
    {
        instance = this;
        // One handler for both events, so reaching the finish also ends a boost and empties the
        // meter.
        EventManager.OnFinish += OnGameOver;
        EventManager.OnGameOver += OnGameOver;
    }

    private void Start()
    {
        fillAmount = 0f;
        perfectModeBarFill.DOFillAmount(fillAmount, 0.2f);
        // Marker height is bar height times fill: a 400-unit bar at fill 0.5 puts it at 200.
        perfectBarFillPoint.DOAnchorPosY(perfectModeBar.sizeDelta.y * fillAmount, 0.2f);
    }

    private void Update()
    {

    }

    public void AddPerfect()
    {
        if (perfect || LevelManager.instance.onLevelComplete)
        {
            return;
        }
        perfectBarIcon.transform.DOScale(1.2f, 0.1f).OnComplete(delegate
        {
            perfectBarIcon.transform.DOScale(1f, 0.1f);
        });
        perfectBarIcon.DOColor(Color.white, 0.1f).OnComplete(delegate
        {
            perfectBarIcon.DOColor(perfectModeBarFill.color, 0.1f);
        });
        // With perfectAddCoefficient 0.25, four calls reach 1. The threshold is checked only when
        // the 0.2 s tween ends, so calls in that window can push fillAmount past 1; the first
        // callback to see it resets it to 0, so later ones do nothing.
        fillAmount += perfectAddCoefficient;
        perfectModeBarFill.DOFillAmount(fillAmount, 0.2f);
        perfectBarFillPoint.DOAnchorPosY(perfectModeBar.sizeDelta.y * fillAmount, 0.2f).OnComplete(delegate
        {
            if (fillAmount >= 1)
            {
                Perfect();
            }
        });
    }

    private void Perfect()
    {
        perfect = true;
        fillAmount = 0f;
        ColorController.instance.SetPerfectColors();
        SFXManager.instance.perfect_engine.Play();
    }

    public void StartPerfect()
    {
        if (!perfect) return;
        // Saved before halving: an interval of 0.4 s becomes 0.2 s for the boost and 0.4 s is
        // written back at the end.
        shotIntens = PowerManager.instance.currentShotIntens;
        PowerManager.instance.currentShotIntens /= 2f;
        LevelManager.instance.currentDriveSpeed = LevelManager.instance.currentDriveSpeed * 3;
        PlayerController.instance.ChangeBulletInPerfectMode();
        HapticManager.Impact(ImpactFeedback.Light);
        perfectSequence = DOTween.Sequence();
        // Append drains the bar to the already-zeroed fillAmount over 3 s; each Join starts
        // alongside it, so the sequence lasts 3 s while perfectAuraSpeed is at most 3.
        perfectSequence.Append(perfectModeBarFill.DOFillAmount(fillAmount, 3f));
        perfectSequence.Join(perfectBarFillPoint.DOAnchorPosY(perfectModeBar.sizeDelta.y * fillAmount, 3f));
        perfectSequence.Join(Camera.main.DOFieldOfView(45f, perfectAuraSpeed));
        perfectSequence.Join(Camera.main.transform.DOShakePosition(3f, 0.1f));
        perfectSequence.Join(perfectAura.transform.DOScale(0.6f, perfectAuraSpeed));
        perfectSequence.Join(perfectAura.DOFade(1f, perfectAuraSpeed));
        // The aura grows for perfectAuraSpeed, then shrinks and fades over the rest of the 3 s:
        // with 0.5 it grows for 0.5 s and fades for 2.5 s.
        perfectSequence.InsertCallback(perfectAuraSpeed, delegate
        {
            perfectAura.transform.DOScale(0f, 3f - perfectAuraSpeed);
            perfectAura.DOFade(0f, 3f - perfectAuraSpeed);
        });
        perfectSequence.OnComplete(delegate
        {
            perfect = false;
            PlayerController.instance.ChangeBulletPrefab(PlayerPrefs.GetInt("bulletID"));
            PowerManager.instance.currentShotIntens = shotIntens;
            shotIntens = 0;
            Camera.main.DOFieldOfView(35f, perfectAuraSpeed).OnComplete(delegate
            {
                Camera.main.transform.position = Vector3.zero;
            });
            ColorController.instance.SetPerfectColors();
            LevelManager.instance.currentDriveSpeed = LevelManager.instance.currentDriveSpeed / 3;
            SFXManager.instance.perfect_engine.volume = DOVirtual.EasedValue(0f, 1, 0.2f, Ease.Linear);
        });
    }

    private void EndPerfect()
    {
        perfect = false;
        // A shotIntens of zero means no boost is running, so the current interval and drive speed
        // are kept.
        if (shotIntens != 0) PowerManager.instance.currentShotIntens = shotIntens;
        PlayerController.instance.ChangeBulletPrefab(PlayerPrefs.GetInt("bulletID"));
        // Same unwinding as the sequence end at a tenth of the durations: perfectAuraSpeed 0.5
        // gives a 0.25 s aura fade and a 0.05 s camera zoom.
        perfectAura.transform.DOScale(0f, (3f - perfectAuraSpeed) / 10f);
        perfectAura.DOFade(0f, (3f - perfectAuraSpeed) / 10f);
        Camera.main.DOFieldOfView(35f, (perfectAuraSpeed) / 10f).OnComplete(delegate
        {
            Camera.main.transform.position = Vector3.zero;
        });
        ColorController.instance.SetPerfectColors();
        if (shotIntens != 0) LevelManager.instance.currentDriveSpeed = LevelManager.instance.currentDriveSpeed / 3;
        shotIntens = 0;
    }

    public void OnGameOver()
    {
        // Killing without completing skips the sequence's OnComplete, so EndPerfect has to do the
        // restore.
        perfectSequence.Kill();
        EndPerfect();
        fillAmount = 0f;
        perfectModeBarFill.DOFillAmount(fillAmount, 0.2f);
        perfectBarFillPoint.DOAnchorPosY(perfectModeBar.sizeDelta.y * fillAmount, 0.2f);
    }
}
