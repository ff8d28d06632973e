/*
 * Singleton that checks this build against a remote JSON config. JSONGett disables the next
 * buttons, downloads ConfigsUrl, deserializes it into VerifyServers and compares the primary
 * multiplayer server version with _version. A match re-enables the buttons, a mismatch shows the
 * update window, and a request error shows the no-internet window. Each outcome also calls
 * TCPConnect.SetVerify, passing false only on a match. The server properties read the parsed
 * config, so they work only after a successful load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using Newtonsoft.Json;
using JsonNet.PrivateSettersContractResolvers;

public class Verify : SingletonMonoBehaviour<Verify> {

    [SerializeField] string _version;

    [SerializeField] GameObject _noInternetWindow;
    [SerializeField] Text _noInternetMessage;
    [SerializeField] Text _noInternetButtonText;

    [SerializeField] GameObject _updateWindow;
    [SerializeField] Text _updateMessage;
    [SerializeField] Text _updateButtonText;

    [SerializeField] Button[] _nextButtons;

    /// <summary>
    /// Read each time a request starts, so a change takes effect on the next StartVerify.
    /// </summary>
    public static string ConfigsUrl = "http://203.0.113.10/WTRServerConfigs";
    VerifyServers _verifyServers;
    JsonSerializerSettings _jsonSettings = new JsonSerializerSettings()
    {
        ContractResolver = new PrivateSetterContractResolver()
    };

    /// <summary>
    /// Raised after each successful parse, whether or not the versions match; not raised on request
    /// errors.
    /// </summary>
    public static event Action onJsonLoaded;

    /// <summary>
    /// These look up fixed keys, "MultiplayerServer" or "Billings" and then "Primary" or
    /// "Secondary". A missing key throws KeyNotFoundException, and use before any load throws
    /// NullReferenceException.
    /// </summary>
    public JsonCollection PrimaryMultiplayerServer { get { return _verifyServers.Servers["MultiplayerServer"].JsonDict["Primary"]; } }
    public JsonCollection SecondaryMultiplayerServer { get { return _verifyServers.Servers["MultiplayerServer"].JsonDict["Secondary"]; } }
    public JsonCollection PrimaryBillingServer { get { return _verifyServers.Servers["Billings"].JsonDict["Primary"]; } }
    public JsonCollection SecondaryBillingServer { get { return _verifyServers.Servers["Billings"].JsonDict["Secondary"]; } }
    public PaymentTimers Timers {
        get { return _verifyServers.Timers; }
    }

	void Start ()
    {
        StartVerify();
	}

    /// <summary>
    /// Can be rerun, for example by VerifyStarter; each call starts a new request coroutine without
    /// stopping earlier ones.
    /// </summary>
    public void StartVerify()
    {
        StartCoroutine(JSONGett());
    }

    IEnumerator JSONGett()
    {
        for (int i = 0; i < _nextButtons.Length; i++)
        {
            _nextButtons[i].interactable = false;
        }
        SetActiveNoInternetWindow(false);
        SetActiveUpdateWindow(false);

        WWW www = new WWW(ConfigsUrl);

        // Suspends until the download finishes or fails.
        yield return www;

        if (www.error == null || www.error == string.Empty)
        {
            // A body that is not valid JSON for VerifyServers makes this throw, which ends the
            // coroutine before the event, button and window updates below.
            _verifyServers = JsonConvert.DeserializeObject<VerifyServers>(www.text, _jsonSettings);

            // Plain string equality, so any textual difference, even in case or spacing, counts as
            // a mismatch.
            if (PrimaryMultiplayerServer.Version == _version)
            {
                TCPConnect.Instance.SetVerify(false);
                for (int i = 0; i < _nextButtons.Length; i++)
                {
                    _nextButtons[i].interactable = true;
                }
            }
            else
            {
                for (int i = 0; i < _nextButtons.Length; i++)
                {
                    _nextButtons[i].interactable = false;
                }
                SetActiveNoInternetWindow(false);
                SetActiveUpdateWindow(true);

                // Only a Russian system language gets Russian text; every other language gets
                // English.
                if (Application.systemLanguage == SystemLanguage.Russian)
                {
                    _updateMessage.text = "Для этого приложения требуется обновление";
                    _updateButtonText.text = "Обновить";
                    TCPConnect.Instance.SetVerify(true);
                }
                else
                {
                    _updateMessage.text = "This app requires update";
                    _updateButtonText.text = "Update";
                    TCPConnect.Instance.SetVerify(true);
                }
            }

            if (onJsonLoaded != null)
            {
                onJsonLoaded();
            }
        }
        else
        {
            Debug.Log("ERROR: " + www.error);
            SetActiveNoInternetWindow(true);
            SetActiveUpdateWindow(false);

            if (Application.systemLanguage == SystemLanguage.Russian)
            {
                _noInternetMessage.text = "Не удалось установить надежное соединение с сервером. Проверьте ваши настройки соединения и попробуйте снова";
                _noInternetButtonText.text = "Повторить";
                TCPConnect.Instance.SetVerify(true);
            }
            else
            {
                _noInternetMessage.text = "Could not establish reliable Internet connection. Check your connection settings and try again";
                _noInternetButtonText.text = "Retry";
                TCPConnect.Instance.SetVerify(true);
            }
        }
        www.Dispose();
    }

    public void SetActiveNoInternetWindow(bool state)
    {
        _noInternetWindow.SetActive(state);
    }

    public void SetActiveUpdateWindow(bool state)
    {
        _updateWindow.SetActive(state);
    }

    public void CloseApplication()
    {
        Application.Quit();
    }

    public void RedirectToStore()
    {
        AndroidNativeUtility.OpenAppRatingPage("market://details?id=com.renreZa.wtr");
    }
}
