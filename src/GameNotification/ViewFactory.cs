/*
 * Creates notification views by type. For Info it clones the _infoView prefab, finds its
 * AbstractNotificationView and binds it to _infoController. Each call therefore yields a new
 * unparented instance, which the controller adopts on Show.
 */
using UnityEngine;
using GameNotification.Views;
using GameNotification.Concrete;

namespace GameNotification
{
    /// <summary>
    /// The Components Factory
    /// </summary>
    public class ViewFactory : MonoBehaviour
    {
        #region Editor Properties
        [SerializeField]
        GameObject _infoView;

        [SerializeField]
        InfoNotificationUIController _infoController;
        #endregion

        /// <summary>
        /// Единственный и главный метод (без async-а).
        /// </summary>
        /// <param name="type">Which type of notification is essential</param>
        public INotificationView GetView(ViewType type)
        {
            // Stays null for any type without a case, so callers get null back.
            INotificationView res = null;
            GameObject go = null;
            AbstractNotificationView view = null;
            
            switch (type)
            {
                case ViewType.Info:
                    go = Instantiate<GameObject>(_infoView);
                    // The prefab must carry an AbstractNotificationView; without one, Construct
                    // throws a NullReferenceException.
                    view = go.GetComponent<AbstractNotificationView>();
                    view.Construct(_infoController);
                    res = view;
                    break;
            }
            
            return res;
        }

        #region/* Related objects */
        public enum ViewType
        {
            Info
        }

        #endregion
    }
}
