using System.Collections.Generic;
using Assets.Scripts.GameAssets;
using UnityEngine;

/// <summary>
/// Keeps the upgrade levels in PlayerPrefs and works out from them, and from the spec steps taken,
/// the shot interval and speed, the bullet power, the offline earning rate and the gun count.
/// </summary>
public class PowerManager : MonoBehaviour
{
    public static PowerManager instance;

    [SerializeField] private List<PowerLevel> powerLevels;
    [SerializeField] private List<PowerCardsSettings> specSteps;

    [Header("Cards")]
    [SerializeField] private CardsController speedCard;
    [SerializeField] private CardsController powerCard;
    [SerializeField] private CardsController moneyCard;
    [SerializeField] private CardsController specCard;

    public int speedLevel;
    public int powerLevel;
    public int moneyLevel;
    public int specLevel;

    public float currentShotIntens;
    public float currentShotSpeed;
    public float currentBulletPower;
    public float currentEarningMoney;
    public int currentGunCount;

    private void Awake()
    {
        instance = this;

        speedLevel = PlayerPrefs.GetInt("speedLevel");
        powerLevel = PlayerPrefs.GetInt("powerLevel");
        moneyLevel = PlayerPrefs.GetInt("moneyLevel");
        specLevel = PlayerPrefs.GetInt("specLevel");

        // Ready before any Start: OfflineMoneyEarning reads the rate and MenuManager the costs.
        CountPowers();
    }

    private void CountPowers()
    {
        // The last spec step taken scales the shot interval and the power; each step adds a gun.
        float intenceMultiplyer = 1;
        float powerMultiplyer = 1;
        if (specLevel > 0)
        {
            intenceMultiplyer = specSteps[specLevel - 1].intenceMultiplyer;
            powerMultiplyer = specSteps[specLevel - 1].powerMultiplyer;
        }

        currentShotIntens = powerLevels[speedLevel].shotIntens * intenceMultiplyer;
        currentShotSpeed = powerLevels[speedLevel].shotSpeed;
        currentBulletPower = powerLevels[powerLevel].bulletPower * powerMultiplyer;
        currentEarningMoney = powerLevels[moneyLevel].earningMoney;
        currentGunCount = 1 + specLevel;

        // Each card costs what its next level costs.
        if (speedLevel + 1 < powerLevels.Count)
            speedCard.cost = powerLevels[speedLevel + 1].speedCost;
        if (powerLevel + 1 < powerLevels.Count)
            powerCard.cost = powerLevels[powerLevel + 1].powerCost;
        if (moneyLevel + 1 < powerLevels.Count)
            moneyCard.cost = powerLevels[moneyLevel + 1].moneyCost;
    }

    public void LevelUp(MenuManager.PowerButtons power)
    {
        if (power == MenuManager.PowerButtons.Speed)
            PlayerPrefs.SetInt("speedLevel", ++speedLevel);
        else if (power == MenuManager.PowerButtons.Power)
            PlayerPrefs.SetInt("powerLevel", ++powerLevel);
        else if (power == MenuManager.PowerButtons.Money)
            PlayerPrefs.SetInt("moneyLevel", ++moneyLevel);
        else
            PlayerPrefs.SetInt("specLevel", ++specLevel);
        PlayerPrefs.Save();

        CountPowers();
    }

    /// <summary>
    /// Settles what depends on levels: a card with no next level can't be bought, and the Spec card
    /// opens once the next spec step's speed level is reached (and its power level, where it
    /// depends on power).
    /// </summary>
    public void CardsSettings()
    {
        if (speedLevel + 1 >= powerLevels.Count)
            speedCard.Unavailable();
        if (powerLevel + 1 >= powerLevels.Count)
            powerCard.Unavailable();
        if (moneyLevel + 1 >= powerLevels.Count)
            moneyCard.Unavailable();

        if (specLevel < specSteps.Count
            && speedLevel >= specSteps[specLevel].speedLevel
            && (!specSteps[specLevel].dependFromPower || powerLevel >= specSteps[specLevel].powerLevel))
            specCard.Available();
        else
            specCard.Unavailable();
    }
}
