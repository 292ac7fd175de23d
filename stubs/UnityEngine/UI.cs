// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.EventSystems) and the SceneManagement
// namespace: the fields the scripts set; there is no layout and nothing is drawn.
using System;

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
        public Font font;
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minWidth;
    }

    public class ScrollRect : MonoBehaviour
    {
        private Vector2 position;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        /// <summary>Setting the position raises onValueChanged, as scrolling does.</summary>
        public Vector2 normalizedPosition
        {
            get { return position; }
            set { position = value; onValueChanged.Invoke(value); }
        }

        public class ScrollRectEvent
        {
            private Action<Vector2> listeners;
            public void AddListener(Action<Vector2> call) { listeners += call; }
            public void Invoke(Vector2 value) { listeners?.Invoke(value); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public int pixelDragThreshold = 10;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scripts import this namespace; the player builds the one scene.</summary>
    public static class SceneManager { }
}
