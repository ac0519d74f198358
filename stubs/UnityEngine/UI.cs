// Stand-in for the Unity engine's UI and events (UnityEngine.UI, UnityEngine.Events): the
// components keep their values; nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToList()) call();
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
        /// <summary>
        /// Does nothing in this stub, while Unity resizes the RectTransform to the sprite's pixel
        /// size.
        /// </summary>
        public void SetNativeSize() { }
    }

    [RequireComponent(typeof(Image))]
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }

    public class Scrollbar : MonoBehaviour
    {
        private float sizeValue;
        public float size { get => sizeValue; set => sizeValue = Mathf.Clamp01(value); }
    }

    public class Slider : MonoBehaviour
    {
        private float sliderValue;
        public float value { get => sliderValue; set => sliderValue = Mathf.Clamp01(value); }
    }

    /// <summary>No layout runs here.</summary>
    public class ContentSizeFitter : MonoBehaviour
    {
        public void SetLayoutHorizontal() { }
    }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, while Unity rebuilds the layout under the given root at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
