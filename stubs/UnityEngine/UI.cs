// Stand-in for the Unity engine: UI components as plain holders (Text, Image, Button, Dropdown).
using System;
using System.Collections.Generic;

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

    // The host calls the scripts' click methods directly, as the button's OnClick would.
    public class Button : Selectable
    {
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

        private List<OptionData> _options = new List<OptionData>();
        private int _value;

        public List<OptionData> options { get { return _options; } set { _options = value; } }
        /// <summary>
        /// Stores any index as given; Unity's Dropdown clamps the value to the option range and
        /// raises onValueChanged.
        /// </summary>
        public int value { get { return _value; } set { _value = value; } }
    }
}
