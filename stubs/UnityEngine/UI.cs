// Stand-in for the Unity engine's UI: UnityEngine.Events (UnityEvent), UnityEngine.UI (Toggle and
// ToggleGroup with Unity's rules, Button, Image, RawImage, Text, ScrollRect), UnityEngine.EventSystems
// (whether the pointer is over the UI, as the host's input says) and the UnityEngine.Networking
// namespace that src/ names in a using.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>Only here because src/ names the namespace; no script calls it.</summary>
    public class UnityWebRequest { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        void Awake() { current = this; }

        public bool IsPointerOverGameObject() => Input.OverUI(-1);
        public bool IsPointerOverGameObject(int pointerId) => Input.OverUI(pointerId);

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Adds one empty result whenever the host marks the pointer as over the UI, unlike
            // Unity, which fills the list with real raycast hits sorted by depth.
            if (Input.OverUI(-1)) raycastResults.Add(new RaycastResult());
        }
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult { }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        /// <summary>A tap on this element, as the EventSystem delivers it.</summary>
        public virtual void Tap() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        public override void Tap()
        {
            if (isActiveAndEnabled && interactable) onClick.Invoke();
        }

        internal override Component CloneComponent()
        {
            var c = (Button)base.CloneComponent();
            c.onClick = new ButtonClickedEvent();
            return c;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged { get; private set; } = new ToggleEvent();
        ToggleGroup toggleGroup;
        bool on;

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                if (isActiveAndEnabled) OnEnable();
            }
        }

        /// <summary>
        /// In an active group, turning on turns the others off first (their events fire before this
        /// one's), and without allowSwitchOff the last toggle on stays on.
        /// </summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                bool before = on;
                on = value;
                if (toggleGroup != null && toggleGroup.isActiveAndEnabled && isActiveAndEnabled &&
                    (on || (!toggleGroup.AnyTogglesOn() && !toggleGroup.allowSwitchOff)))
                {
                    on = true;
                    toggleGroup.NotifyToggleOn(this);
                }
                if (before != on) onValueChanged.Invoke(on);
            }
        }

        public override void Tap()
        {
            if (isActiveAndEnabled && interactable) isOn = !isOn;
        }

        internal override Component CloneComponent()
        {
            var c = (Toggle)base.CloneComponent();
            c.onValueChanged = new ToggleEvent();
            return c;
        }

        void OnEnable()
        {
            if (toggleGroup == null) return;
            if (!toggleGroup.toggles.Contains(this)) toggleGroup.toggles.Add(this);
            if (on) toggleGroup.NotifyToggleOn(this);
        }

        void OnDisable() => toggleGroup?.toggles.Remove(this);
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }

        /// <summary>
        /// Unity throws an ArgumentException when the toggle is not registered in the group; this
        /// stub has no such check and turns off every other registered toggle regardless.
        /// </summary>
        internal void NotifyToggleOn(Toggle toggle)
        {
            foreach (Toggle t in toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);

        public void SetAllTogglesOff()
        {
            bool old = allowSwitchOff;
            allowSwitchOff = true;
            foreach (Toggle t in toggles.ToArray()) t.isOn = false;
            allowSwitchOff = old;
        }
    }

    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
        public int fontSize { get; set; } = 14;
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// verticalNormalizedPosition is only this stored number here, unlike Unity, which derives
        /// it from the content and viewport bounds.
        /// </summary>
        float vertical = 1f;
        public RectTransform content { get; set; }
        /// <summary>1 is the top, 0 the bottom; values outside are clamped.</summary>
        public float verticalNormalizedPosition { get => vertical; set => vertical = Mathf.Clamp(value, 0f, 1f); }
    }
}
