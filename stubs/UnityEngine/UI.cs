// Stand-in for the Unity UI package (UnityEngine.UI): UI components keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color _color = Color.white;

        public RectTransform rectTransform
        {
            get { return (transform as RectTransform) ?? gameObject.AddComponent<RectTransform>(); }
        }

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField]
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }


        /// <summary>The host clicks a button with onClick.Invoke().</summary>
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value invokes onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetIsOnWithoutNotify(bool value)
        {
            _isOn = value;
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float _minValue;
        [SerializeField]
        private float _maxValue = 1f;
        [SerializeField]
        private float _value;

        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            // Changing minValue or maxValue here clamps the value without invoking onValueChanged.
            // Unity's Slider instead re-sets the value through its notifying path when either
            // bound changes.
            set { _minValue = value; _value = Clamp(_value); }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set { _maxValue = value; _value = Clamp(_value); }
        }

        /// <summary>Clamped to [minValue, maxValue]; a change invokes onValueChanged.</summary>
        public float value
        {
            get { return _value; }
            set
            {
                float v = Clamp(value);
                if (v == _value)
                {
                    return;
                }
                _value = v;
                onValueChanged.Invoke(v);
            }
        }

        public void SetValueWithoutNotify(float input)
        {
            _value = Clamp(input);
        }

        private float Clamp(float v)
        {
            // The bounds are ordered first, so with minValue 1 and maxValue 0 a value of 0.5 stays
            // 0.5. Unity's Slider clamps with the bounds as given and would return 1. This stub
            // also has no wholeNumbers rounding.
            return Mathf.Clamp(v, Mathf.Min(_minValue, _maxValue), Mathf.Max(_minValue, _maxValue));
        }
    }

    public abstract class LayoutGroup : MonoBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}

namespace UnityEngine
{
    public class Canvas : MonoBehaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}
