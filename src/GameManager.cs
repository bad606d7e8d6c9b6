using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's coins, kept in PlayerPrefs and shown on the coins text.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    [SerializeField] private Text coinsText;

    public int coins;

    private void Awake()
    {
        instance = this;
        coins = PlayerPrefs.GetInt("coins");
        coinsText.text = coins.ToString();
    }

    public void GetCoin(int coin)
    {
        SetCoins(coins + coin);
    }

    /// <summary>
    /// Offline earnings can make more cards affordable, so their availability is checked again.
    /// </summary>
    public void GetEarnedCoin(int coin)
    {
        SetCoins(coins + coin);
        MenuManager.instance.IsCardsAvailble();
    }

    public void PayCoins(int coin)
    {
        SetCoins(coins - coin);
    }

    private void SetCoins(int value)
    {
        coins = value;
        coinsText.text = coins.ToString();
        PlayerPrefs.SetInt("coins", coins);
        PlayerPrefs.Save();
    }
}
