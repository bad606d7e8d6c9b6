using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's offers: each gives the current level's target coins times its multiplier.
/// </summary>
public class ShopManager : MonoBehaviour
{
    public static ShopManager instance;

    [SerializeField] private List<Text> offerTexts;
    [SerializeField] private List<float> offerMultipliers;

    private void Awake()
    {
        instance = this;
    }

    public void CountGetableCoins()
    {
        int levelTargetCoins = LevelManager.instance.CurrentLevel().levelTargetCoins;

        for (int i = 0; i < offerTexts.Count; i++)
        {
            offerTexts[i].text = ((int)(levelTargetCoins * offerMultipliers[i])).ToString();
        }
    }
}
