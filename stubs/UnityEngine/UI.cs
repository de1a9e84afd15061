// Stand-in for Unity's UI, EventSystems and TextMeshPro packages: what the game's scripts set and
// read, with no layout engine and no drawing.
using System;
using System.Collections.Generic;
using EngineStandIn;
using UnityEngine.UI;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        /// <summary>Not copied by Instantiate, so each clone has its own listeners.</summary>
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            private readonly List<Action> _listeners = new List<Action>();

            public void AddListener(Action call) => _listeners.Add(call);

            public void Invoke()
            {
                foreach (Action call in _listeners.ToArray()) call();
            }
        }
    }

    public class ScrollRect : Behaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>There is no layout engine, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() => current = this;

        /// <summary>True while the host's pointer is on a button, as during a click.</summary>
        public bool IsPointerOverGameObject() => Host.PointerOverUI;
        public bool IsPointerOverGameObject(int pointerId) => Host.PointerOverUI;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
