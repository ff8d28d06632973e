using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace GameNotification.Concrete.Buttons
{
    /// <summary>
    /// Who need an info about something may create this button and subscribe own event. 
    /// This subscribtion is accompanied with the button simple click. 
    /// Personal events can be followed by the status info
    /// </summary>
    public class InfoProxyButton : ShowInfoButton
    {
        [SerializeField] protected UnityEvent _completeEvent;
        [SerializeField] bool _showOneTime;
        [SerializeField] string _category;

        [SerializeField]
        [Tooltip("can be useful for external UI init process")]
        protected float _delay;

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// When NeedShow is false, _completeEvent fires at once instead of showing. With
        /// _showOneTime, the flag is stored as soon as showing starts, before the delayed tip
        /// opens.
        /// </summary>
        public override void BtnShowInfo()
        {
            if (NeedShow())
            {
                OnShow();
                StartCoroutine(ShowInfoCoroutine());
                if (_showOneTime)
                {
                    PlayerPrefs.SetInt(_category, 1);
                }
            }
            else
            {
                _completeEvent.Invoke();
            }
        }

        #region /* Personalization Area */
        protected virtual void OnShow() { }
        protected virtual bool NeedShow()
        {
            // Any nonzero stored value for _category suppresses the tip. Categories that were
            // never stored read as 0 and show.
            return PlayerPrefs.GetInt(_category, 0) == 0;
        }
        #endregion

        IEnumerator ShowInfoCoroutine()
        {
            // Waits in scaled time, so a zero timeScale holds the tip back.
            yield return new WaitForSeconds(_delay);
            base.BtnShowInfo();
        }
    }
}
