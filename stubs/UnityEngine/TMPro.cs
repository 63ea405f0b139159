// Stand-in for TextMesh Pro (TMPro): texts and the dropdown keep their state; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public float fontSize { get; set; } = 36f;

        public void SetText(string sourceText)
        {
            text = sourceText;
        }
    }

    /// <summary>Text in the world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }

    /// <summary>Text on a canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string _text;
            [SerializeField]
            private Sprite _image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                _text = text;
            }

            public OptionData(Sprite image)
            {
                _image = image;
            }

            public OptionData(string text, Sprite image)
            {
                _text = text;
                _image = image;
            }

            public string text
            {
                get { return _text; }
                set { _text = value; }
            }

            public Sprite image
            {
                get { return _image; }
                set { _image = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> _options = new List<OptionData>();
        [SerializeField]
        private int _value;

        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value ?? new List<OptionData>(); RefreshShownValue(); }
        }

        /// <summary>Clamped to the options; a change invokes onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set { Set(value, true); }
        }

        public void SetValueWithoutNotify(int input)
        {
            Set(input, false);
        }

        /// <summary>Nothing is shown here; the value is only kept within the options.</summary>
        public void RefreshShownValue()
        {
            _value = ClampToOptions(_value);
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }

        public void AddOptions(List<string> options)
        {
            foreach (string s in options)
            {
                _options.Add(new OptionData(s));
            }
            RefreshShownValue();
        }

        public void AddOptions(List<OptionData> options)
        {
            _options.AddRange(options);
            RefreshShownValue();
        }

        private void Set(int input, bool sendCallback)
        {
            int v = ClampToOptions(input);
            if (v == _value)
            {
                return;
            }
            _value = v;
            if (sendCallback)
            {
                onValueChanged.Invoke(v);
            }
        }

        private int ClampToOptions(int v)
        {
            return _options.Count == 0 ? 0 : Mathf.Clamp(v, 0, _options.Count - 1);
        }
    }
}
