/*
 * Singleton that restores the saved language on startup and applies language changes from code or
 * from a dropdown. Each accepted code is saved in PlayerPrefs under DEFAULT_LANG, so it is reused
 * on the next launch.
 */
using UnityEngine;
using SmartLocalization;
using UnityEngine.UI;

namespace Localization
{
    public class LocalizationController : SingletonMonoBehaviour<LocalizationController>
    {
        #region Internal Props
        const string DEFAULT_LANG = "dLang";
        #endregion

        string _startupLanguage
        {
            get { return PlayerPrefs.GetString(DEFAULT_LANG, "en"); }
        }

        #region Last Changed Dropdown
        Dropdown _lastDropdown;
        #endregion

        #region Base methods
        protected override void OnAwake()
        {
            base.OnAwake();
            // Runs only if a LanguageManager instance exists, which is kept across scene loads
            // before the saved language is applied.
            if (LanguageManager.Instance)
            {
                LanguageManager.SetDontDestroyOnLoad();
                SetLanguage(_startupLanguage);
                Debug.Log("LOCALIZATION: OK");
            }
        }
        #endregion

        public void SetLanguage(string languageCode)
        {
            //just simple validation for pasres API calls
            var languages = LanguageManager.Instance.GetSupportedLanguages();
            // An unknown code leaves both the current language and the saved value untouched.
            var selected = languages.Find(l => l.languageCode == languageCode);
            if (selected == null)
            {
                return;
            }
            LanguageManager.Instance.ChangeLanguage(selected);
            PlayerPrefs.SetString(DEFAULT_LANG, selected.languageCode);
        }

        public void SetLanguageUI(int dropdownID)
        {
            if (_lastDropdown == null) return;
            // Uses the option's visible text as the language code, so dropdown options must be
            // codes such as "en"; an out-of-range index throws.
            SetLanguage(_lastDropdown.options[dropdownID].text);
        }

        public void SetDropdown(Dropdown dropDown)
        {
            _lastDropdown = dropDown;
        }
    }
}
