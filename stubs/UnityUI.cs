// Stand-in for Unity's UI and events (UnityEngine.UI, UnityEngine.Events) and for the two namespaces
// that the game only names in `using` (UnityEngine.SceneManagement, UnityEngine.Networking).
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;

        public void SetNativeSize()
        {
            if (sprite != null && transform is RectTransform rect)
                rect.sizeDelta = sprite.size;
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public bool interactable = true;
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Scene loading: the game names the namespace and never loads a scene.</summary>
    public static class SceneManager { }
}

namespace UnityEngine.Networking
{
    /// <summary>Web requests: the game names the namespace and never sends one.</summary>
    public static class UnityWebRequest { }
}
