// Stand-in for the Unity engine: UI components as plain holders (Text, Image, Button, Dropdown).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        private Color _color = Color.white;

        public Color color { get { return _color; } set { _color = value; } }
    }

    public class Text : Graphic
    {
        private string _text = string.Empty;
        private int _fontSize = 14;

        public string text { get { return _text; } set { _text = value ?? string.Empty; } }
        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
    }

    public class Image : Graphic
    {
        private Sprite _sprite;
        private float _fillAmount = 1f;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); } }
    }

    public class Selectable : MonoBehaviour
    {
        private bool _interactable = true;

        public bool interactable { get { return _interactable; } set { _interactable = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            private string _text;

            public OptionData(string text)
            {
                _text = text;
            }

            public string text { get { return _text; } set { _text = value; } }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        private List<OptionData> _options = new List<OptionData>();
        private int _value;
        private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options { get { return _options; } set { _options = value; } }
        public DropdownEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

        // As in Unity: clamped to the options, and a change is reported to onValueChanged.
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0)
                {
                    return;
                }
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                _onValueChanged.Invoke(_value);
            }
        }
    }
}
