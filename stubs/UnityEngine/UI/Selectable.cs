// Stand-in for the engine's UI controls (UnityEngine.UI): Selectable (the interactable switch, which
// the canvas groups above can override), Button, Toggle with ToggleGroup and Slider. They keep
// their values and fire their events as the engine's do: a click reaches a button or toggle only
// when it is active and interactable; a value event fires only when the value changes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>A control the user can use, when it and the canvas groups above it allow.</summary>
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        /// <summary>The image that shows the control: the one on its object.</summary>
        public Image image => GetComponent<Image>();

        public bool IsInteractable() => interactable && CanvasGroup.AllowInteraction(gameObject);

        /// <summary>Whether a user action reaches the control now.</summary>
        protected bool Usable => IsActive() && IsInteractable();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool on;
        [SerializeField] private ToggleGroup inGroup;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => on;
            set
            {
                if (value == on) return;
                // The one toggle that is on in a group that does not allow all off stays on.
                if (!value && InActiveGroup && !inGroup.allowSwitchOff && !inGroup.OthersOn(this)) return;
                on = value;
                if (on && InActiveGroup) inGroup.TurnOffOthers(this);
                onValueChanged.Invoke(on);
            }
        }

        /// <summary>The group in which at most one toggle is on.</summary>
        public ToggleGroup group
        {
            get => inGroup;
            set
            {
                if (inGroup != null) inGroup.Leave(this);
                inGroup = value;
                if (inGroup != null && IsActive()) inGroup.Join(this);
                if (on && InActiveGroup) inGroup.TurnOffOthers(this);
            }
        }

        private bool InActiveGroup => inGroup != null && inGroup.isActiveAndEnabled && inGroup.Holds(this);

        private void OnEnable()
        {
            if (inGroup != null) inGroup.Join(this);
        }

        private void OnDisable()
        {
            if (inGroup != null) inGroup.Leave(this);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Usable) isOn = !isOn;
        }
    }

    /// <summary>Keeps at most one of its active toggles on.</summary>
    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] private readonly List<Toggle> members = new List<Toggle>();

        internal void Join(Toggle toggle)
        {
            if (!members.Contains(toggle)) members.Add(toggle);
        }

        internal void Leave(Toggle toggle) => members.Remove(toggle);

        internal bool Holds(Toggle toggle) => members.Contains(toggle);

        private IEnumerable<Toggle> Others(Toggle toggle) =>
            members.Where(t => t != toggle && t != null && t.group == this && t.isActiveAndEnabled).ToList();

        internal bool OthersOn(Toggle toggle) => Others(toggle).Any(t => t.isOn);

        internal void TurnOffOthers(Toggle toggle)
        {
            foreach (var other in Others(toggle)) other.isOn = false;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private float min;
        [SerializeField] private float max = 1f;
        [SerializeField] private bool whole;
        [SerializeField] private float current;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float minValue
        {
            get => min;
            set { min = value; Set(current); }
        }

        public float maxValue
        {
            get => max;
            set { max = value; Set(current); }
        }

        public bool wholeNumbers
        {
            get => whole;
            set { whole = value; Set(current); }
        }

        public float value
        {
            get => current;
            set => Set(value);
        }

        private void Set(float input)
        {
            var v = Mathf.Clamp(input, min, max);
            if (whole) v = Mathf.Round(v);
            if (v == current) return;
            current = v;
            onValueChanged.Invoke(v);
        }
    }
}
