// Stand-in for UnityEngine.UI (Unity is not here): Selectable, Graphic, Text, Image, Button, Toggle,
// ToggleGroup and Slider. Nothing is drawn; the values, the events and the interactable rules are
// Unity's (a parent CanvasGroup can switch interaction off). Clicks come from Engine.Click.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual bool IsInteractable() { return interactable && CanvasGroup.Allows(this, true); }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>
        /// eventData is ignored, so a click with any pointer button counts; Unity's Button and
        /// Toggle react only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool mIsOn;
        ToggleGroup mGroup;

        public ToggleGroup group
        {
            get { return mGroup; }
            // Joining a group while this toggle is on does not switch the group's other toggles
            // off here; Unity's setter tells the group in that case, as isOn does.
            set
            {
                if (mGroup != null) mGroup.mToggles.Remove(this);
                mGroup = value;
                if (mGroup != null && !mGroup.mToggles.Contains(this)) mGroup.mToggles.Add(this);
            }
        }

        // As in Unity: a change fires onValueChanged; switching on (or off as the last one of a group
        // that must keep one on) tells the group, which switches the others off.
        public bool isOn
        {
            get { return mIsOn; }
            set
            {
                if (mIsOn == value) return;
                mIsOn = value;
                if (mGroup != null && IsActive() && (mIsOn || (!mGroup.AnyTogglesOn() && !mGroup.allowSwitchOff)))
                {
                    mIsOn = true;
                    mGroup.NotifyToggleOn(this);
                }
                onValueChanged.Invoke(mIsOn);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        internal readonly List<Toggle> mToggles = new List<Toggle>();

        /// <summary>
        /// A toggle that is not in this group is accepted here; Unity's NotifyToggleOn throws an
        /// ArgumentException for it.
        /// </summary>
        public void NotifyToggleOn(Toggle toggle)
        {
            foreach (var t in mToggles.ToArray())
                if (t != toggle && t != null && t.IsActive()) t.isOn = false;
        }

        public bool AnyTogglesOn() { return mToggles.Exists(t => t != null && t.IsActive() && t.isOn); }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float mMin, mMax = 1, mValue;

        public float minValue { get { return mMin; } set { mMin = value; Set(mValue); } }
        public float maxValue { get { return mMax; } set { mMax = value; Set(mValue); } }
        public float value { get { return mValue; } set { Set(value); } }

        void Set(float input)
        {
            float v = Mathf.Clamp(input, mMin, mMax);
            if (v == mValue) return;
            mValue = v;
            onValueChanged.Invoke(v);
        }
    }
}
