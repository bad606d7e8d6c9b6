using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the current level: takes its values on play, speeds the drive up, and counts the coins
/// earned since play against the level's target until the level is complete.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public static LevelManager instance;

    [SerializeField] public List<Level> levels;
    [SerializeField] private Image levelBarFill;
    [SerializeField] private Text levelText;

    public int currentLevel;
    public Vector2 currentObsGenIntence;
    public float currentDriveSpeed;
    public Vector2 currentObstacleLives;
    public Vector2 currentPatternObstacleLives;
    public bool startLevel;
    public bool onLevelComplete;
    public bool giveSecondChnace;
    public float levelCompletePercent;

    private int coinsOnPlay;
    private float secondChanceDriveSpeed;

    private void Awake()
    {
        instance = this;
        currentLevel = PlayerPrefs.GetInt("currentLevel", 1);
        levelText.text = currentLevel.ToString();

        // Subscribed here, before the Start of other scripts, so the level is set up before
        // ObstacleGenerator starts spawning on the same event.
        EventManager.OnPlay += OnPlay;
        EventManager.OnGameOver += OnGameOver;
    }

    private void Update()
    {
        if (!startLevel)
            return;

        currentDriveSpeed += CurrentLevel().speedUpCoefficient * Time.deltaTime;

        levelCompletePercent = Mathf.Clamp((GameManager.instance.coins - coinsOnPlay) * 100f / CurrentLevel().levelTargetCoins, 0, 100);
        levelBarFill.fillAmount = levelCompletePercent / 100;

        if (levelCompletePercent >= 100)
        {
            startLevel = false;
            onLevelComplete = true;
            EventManager.CallOnLevelComplete();
        }
    }

    /// <summary>
    /// The Level whose LevelID is the current level; past the last one, the last one.
    /// </summary>
    public Level CurrentLevel()
    {
        foreach (Level level in levels)
        {
            if (level.LevelID == currentLevel)
                return level;
        }
        return levels[levels.Count - 1];
    }

    private void OnPlay()
    {
        Level level = CurrentLevel();
        currentObsGenIntence = level.obstacleGenerateIntence;
        currentDriveSpeed = level.startSpeed;
        currentObstacleLives = level.obstacleLives;
        currentPatternObstacleLives = level.patternObstaclesLives;

        startLevel = true;
        onLevelComplete = false;
        giveSecondChnace = true;
        levelCompletePercent = 0;
        levelBarFill.fillAmount = 0;
        coinsOnPlay = GameManager.instance.coins;
    }

    private void OnGameOver()
    {
        startLevel = false;
        currentDriveSpeed = 0;
    }

    public void GoToNextLevel()
    {
        currentLevel++;
        PlayerPrefs.SetInt("currentLevel", currentLevel);
        PlayerPrefs.Save();
        levelText.text = currentLevel.ToString();
    }

    public void SecondChancePause()
    {
        startLevel = false;
        secondChanceDriveSpeed = currentDriveSpeed;
        currentDriveSpeed = 0;
    }

    public void SecondChancePlay()
    {
        startLevel = !onLevelComplete;
        currentDriveSpeed = secondChanceDriveSpeed;
    }
}
