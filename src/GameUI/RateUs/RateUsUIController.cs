/*
 * Singleton that decides when the rate-us menu opens and keeps the player's answer in PlayerPrefs.
 * Show opens the menu one second later, but only after a first-place finish, only if no answer was
 * given this session, and only while the stored state is None or Later. ShowByPass opens it at
 * once without those checks. RateUsUIView reports answers through SetState, Hide and
 * RedirectToStore. Show, ShowByPass and Hide use _manager, which Start assigns.
 */
using System.Collections;
using GameUI.RateUs;
using Core;
using UnityEngine;

namespace GameUI.RateUs
{
    public sealed class RateUsUIController : SingletonMonoBehaviour<RateUsUIController>
    {
        /// <summary>
        /// One menu ID used for both showing and hiding the window.
        /// </summary>
        [SerializeField] private int _menuID = 7;
        private const string SCENE_NAME = "RateUsWindow";
        private const string WINDOW_STATE = "RateUsWindowState";
        private const string GAME_SCENE_NAME = "GameScene";
        private const string APP_URL = "market://details?id=com.renreZa.wtr";
        private MenuManager _manager;
        /// <summary>
        /// Set by SetState and kept only in memory, so any answer stops Show for the rest of the
        /// session.
        /// </summary>
        private bool _wasShowedInThisSession;

        /// <summary>
        /// True for None and Later, false for Yes and No. A stored int that matches no case falls
        /// through the switch and also gives false.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                bool value = false;
                switch (_windowState)
                {
                    case RateUsState.No:
                        value = false;
                        break;
                    case RateUsState.Yes:
                        value = false;
                        break;
                    case RateUsState.None:
                    case RateUsState.Later:
                        value = true;
                        break;
                }
                return value;
            }
        }

        private RateUsState _windowState
        {
            get { return (RateUsState)PlayerPrefs.GetInt(WINDOW_STATE, 0); }
            set { PlayerPrefs.SetInt(WINDOW_STATE, (int)value); }
        }

        private void Start()
        {
            _manager = MenuManager.Instance;
        }

        public void Show()
        {
            if (_manager.RacePlace == 1 && !_wasShowedInThisSession)
            {
                StartCoroutine(LateShow());
            }
        }

        public void ShowByPass()
        {
            EventManager.Instance.RaiseRateUsManualOpen();
            _manager.ShowMenu(_menuID);
        }

        /// <summary>
        /// Rechecks IsAvailable after the delay, so a stored Yes or No still stops the automatic
        /// open.
        /// </summary>
        private IEnumerator LateShow()
        {
            yield return new WaitForSeconds(1f);
            if(IsAvailable)
            {
                EventManager.Instance.RaiseRateUsAutoOpen();
                _manager.ShowMenu(_menuID);
            }
        }

        public void Hide()
        {
            _manager.HideMenu(_menuID);
        }

        /// <summary>
        /// Writing Later keeps IsAvailable true for later sessions, while Yes or No turn it off for
        /// good.
        /// </summary>
        public void SetState(RateUsState state)
        {
            _windowState = state;
            _wasShowedInThisSession = true;
        }

        public void RedirectToStore()
        {
            AndroidNativeUtility.OpenAppRatingPage(APP_URL);
        }
    }
}
