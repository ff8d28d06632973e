using UnityEngine;
using UnityEngine.UI;

namespace GameNotification.Concrete.Buttons
{
    /// <summary>
    /// Open the Simple tool tip, which could be shown for specified time.
    /// You can change a default target by the editor or by own target
    /// </summary>
    public class ShowInfoButton : MonoBehaviour
    {
        #region Editor Props
        [SerializeField]
        string _bodyKey;
        #endregion

        #region Internal Props
        const float SHOW_TIME=10;

        ViewFactory _factory;
        #endregion

        [SerializeField]
        protected RectTransform _targetTrans;
        /// <summary>
        /// Falls back to this object's own RectTransform when no target is assigned in the editor.
        /// </summary>
        RectTransform _target
        {
            get
            {
                return _targetTrans == null ? GetComponent<RectTransform>() : _targetTrans;
            }
        }

        #region Base methods
        protected virtual void Start()
        {
            // Takes the first ViewFactory found in the scene, looked up once; BtnShowInfo needs
            // one to exist.
            _factory = FindObjectOfType<ViewFactory>();
        }
        #endregion

        public virtual void BtnShowInfo()
        {
            var infoView = _factory.GetView(ViewFactory.ViewType.Info) as InfoNotificationView;
            // Places the tip at the target's world position, and the tip hides itself after
            // SHOW_TIME (10) seconds.
            infoView.SetAnchoredPosition(_target.position).SetText(_bodyKey).SetTime(SHOW_TIME).Show();
        }
    }
}
