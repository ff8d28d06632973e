/*
 * Adds an optional lifetime to a view: Show starts a timer when _destructionTime is positive, and
 * the timer calls Hide. Completing the hide unregisters the view from its controller and destroys
 * its GameObject.
 */
using UnityEngine;
using System.Collections;

namespace GameNotification.Views
{
    /// <summary>
    /// Timed version and Destruction handler
    /// </summary>
    public abstract class TimedNotificationView : AbstractNotificationView
    {
        #region/* Editor Props */
        [SerializeField]
        [Tooltip("values < 0 - infinity")]
        protected float _destructionTime;
        [SerializeField]
        protected bool _useUnscaledTime = true;
        #endregion

        public INotificationView SetTime(float time)
        {
            _destructionTime = time;
            return this;
        }

        public override void Show()
        {
            base.Show();
            // Zero also means no timer, like the negative values the tooltip mentions, and SetTime
            // must run before Show to take effect.
            if (_destructionTime > 0) StartCoroutine(SelfDestruct());
        }

        IEnumerator SelfDestruct()
        {
            if (_useUnscaledTime)
            {
                // Realtime waiting keeps counting while Time.timeScale is 0.
                yield return new WaitForSecondsRealtime(_destructionTime);
            }
            else
            {
                yield return new WaitForSeconds(_destructionTime);
            }
            Hide();
        }

        protected override void OnCompleteHide()
        {
            base.OnCompleteHide();
            _uiController.Remove(this);
            Destroy(gameObject);
        }
    }
}
