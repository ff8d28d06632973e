// Stand-in for the SmartLocalization plug-in: languages and their texts loaded from Resources/Localization.
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
    }

    /// <summary>
    /// Localization/Languages lists the languages, Localization/&lt;code&gt; holds one language's
    /// texts by key. The first language is loaded at start.
    /// </summary>
    public class LanguageManager : MonoBehaviour
    {
        private const string DATA_FOLDER = "Localization/";

        private static LanguageManager _instance;

        private List<SmartCultureInfo> _languages = new List<SmartCultureInfo>();
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        public static LanguageManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                }
                return _instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            if (_instance != null) DontDestroyOnLoad(_instance.gameObject);
        }

        private void Awake()
        {
            _languages = Load<List<SmartCultureInfo>>("Languages") ?? new List<SmartCultureInfo>();
            if (_languages.Count > 0) ChangeLanguage(_languages[0]);
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return new List<SmartCultureInfo>(_languages);
        }

        public void ChangeLanguage(SmartCultureInfo culture)
        {
            Dictionary<string, string> texts = Load<Dictionary<string, string>>(culture.languageCode);
            if (texts != null) _texts = texts;
        }

        // null for a key the current language lacks.
        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }

        private static T Load<T>(string name) where T : class
        {
            // The data is read as JSON text assets from this folder rather than from the real
            // plug-in's own resource files; a missing asset is logged and gives null.
            TextAsset asset = Resources.Load<TextAsset>(DATA_FOLDER + name);
            if (asset == null)
            {
                Debug.LogError("SmartLocalization: can't find " + DATA_FOLDER + name);
                return null;
            }
            return JsonConvert.DeserializeObject<T>(asset.text);
        }
    }
}
