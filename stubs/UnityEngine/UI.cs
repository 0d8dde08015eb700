// Stand-in for Unity's UI and events: widgets keep their state and raise their events; the player shows them as text.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void Invoke() { Array.ForEach(calls.ToArray(), call => call()); }
    }

    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { Array.ForEach(calls.ToArray(), call => call(arg0)); }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = string.Empty;
        public Font font;
        public Color color;
        public TextAnchor alignment;
    }

    public class Image : Component
    {
        public Color color;
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;

        internal override Component Copy()
        {
            Button copy = (Button)base.Copy();
            copy.onClick = new UnityEvent();
            return copy;
        }
    }

    public class InputField : Component
    {
        public string text = string.Empty;
        public UnityEvent<string> onEndEdit = new UnityEvent<string>();
        public void Select() { }   // the focus: the player types into the open name panel
    }

    public class Slider : Component
    {
        public float minValue, maxValue = 1;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        float current;

        public float value
        {
            get { return current; }
            set
            {
                float next = Math.Clamp(value, minValue, maxValue);
                if (next != current)
                {
                    current = next;
                    onValueChanged.Invoke(current);
                }
            }
        }
    }

    public class ScrollRect : Component
    {
        public RectTransform content, viewport;
        public Scrollbar verticalScrollbar;
        public UnityEvent<Vector2> onValueChanged = new UnityEvent<Vector2>();

        /// <summary>
        /// Every ScrollRect here gets its own vertical scrollbar at construction; in Unity the
        /// field stays null unless one is assigned.
        /// </summary>
        public ScrollRect() { verticalScrollbar = new Scrollbar { scrollRect = this }; }
    }

    // 1 is the top of the content, 0 the bottom
    public class Scrollbar
    {
        internal ScrollRect scrollRect;
        float current;

        public float value
        {
            get { return current; }
            set
            {
                current = Math.Clamp(value, 0, 1);
                RectTransform content = scrollRect.content;
                content.localPosition = new Vector2(content.localPosition.x, (1 - current) * (content.sizeDelta.y - scrollRect.viewport.sizeDelta.y));
                scrollRect.onValueChanged.Invoke(new Vector2(0, current));
            }
        }
    }
}
