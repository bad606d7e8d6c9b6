using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GameAssets
{
    /// <summary>
    /// An upgrade card: its cost, whether it can be bought now, and what buying it raises.
    /// </summary>
    public class CardsController : MonoBehaviour
    {
        [SerializeField] private Text costText;

        public bool available;
        public bool dependsOnLevel;
        public int cost;

        public void Available()
        {
            available = true;
            GetComponent<Image>().color = Color.white;
            costText.text = cost.ToString();
        }

        public void Unavailable()
        {
            available = false;
            GetComponent<Image>().color = Color.gray;
            costText.text = cost.ToString();
        }

        /// <summary>
        /// Raises the level of the kind of the card pressed; a spec step also counts a weapon.
        /// </summary>
        public void BuyCard()
        {
            PowerManager.instance.LevelUp(MenuManager.instance.powerButtons);

            if (MenuManager.instance.powerButtons == MenuManager.PowerButtons.Specs)
                SkinManager.instance.WeaponsCount();
        }
    }
}
