using UnityEngine;

/// <summary>
/// A 3D skin in the skin menu: its challenge, whether it is unlocked and the videos it still needs
/// (both kept in PlayerPrefs), and the bullet it puts on the craft.
/// </summary>
public class SkinID : MonoBehaviour
{
    [SerializeField] public int ID;
    [SerializeField] public bool unlocked;
    [SerializeField] public string challengeText;
    [SerializeField] public int value;
    [SerializeField] public Sprite icon;
    [SerializeField] public int rewardVideoCount;
    [SerializeField] public SpriteRenderer statusBar;

    private void Awake()
    {
        if (PlayerPrefs.GetInt("skinUnlocked" + ID) == 1)
        {
            unlocked = true;
        }
        rewardVideoCount = PlayerPrefs.GetInt("skinRewardVideoCount" + ID, rewardVideoCount);
    }

    /// <summary>
    /// Skin ID n fires bulletPrefabs[n - 1]; PerfectMode reads the saved index back.
    /// </summary>
    public void Select()
    {
        statusBar.color = SkinManager.instance.selectedSkinBarColor;

        PlayerPrefs.SetInt("bulletID", ID - 1);
        PlayerPrefs.Save();
        PlayerController.instance.ChangeBulletPrefab(ID - 1);
    }

    public void Unselect()
    {
        statusBar.color = SkinManager.instance.unselectedSkinBarColor;
    }

    public void UnLock()
    {
        unlocked = true;
        PlayerPrefs.SetInt("skinUnlocked" + ID, 1);
        PlayerPrefs.Save();
    }

    public void RewardSkin()
    {
        rewardVideoCount--;
        PlayerPrefs.SetInt("skinRewardVideoCount" + ID, rewardVideoCount);
        PlayerPrefs.Save();
    }
}
