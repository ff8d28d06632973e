/*
 * Tracks the notification views currently on screen and lets only one stay up: adding a view hides
 * every listed view, then parents the new one under _container. Any new touch or left click hides
 * them all. Views leave the list through Remove when their hide completes, as
 * TimedNotificationView does.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameNotification.Concrete
{
    /// <summary>
    /// Controls the concurent access to the active views.
    /// </summary>
    public class InfoNotificationUIController : MonoBehaviour, INotificationUIController
    {
        /// <summary>
        /// which object can be parent for the all views
        /// </summary>
        [SerializeField] Transform _container;

        List<INotificationView> _activeViews = new List<INotificationView>();

        public void Add(INotificationView view)
        {
            if (_activeViews.Count > 0)
            {
                // Iterates a copy because Hide can call back into Remove, since
                // TimedNotificationView unregisters and destroys itself on hide, which would
                // change _activeViews mid-loop.
                var clone = new List<INotificationView>(_activeViews);
                for (int i = 0; i < clone.Count ; i++)
                {
                    var v = clone[i];
                    v.Hide();
                }
            }

            if (!_activeViews.Contains(view))
            {
                _activeViews.Add(view);

                var mono = view as MonoBehaviour;
                if (mono != null)
                {
                    // SetParent keeps the world position the caller set earlier. The scale is
                    // reset because reparenting adjusts localScale to preserve world scale, and
                    // the reset makes the view take on the container's scale instead.
                    mono.transform.SetParent(_container);
                    mono.transform.localScale = Vector3.one;
                }
            }
        }

        public void Remove(INotificationView view)
        {
            _activeViews.Remove(view);
        }

        void CloseActiveViews()
        {
            var clone = new List<INotificationView>(_activeViews);
            foreach(var v in clone)
            {
                v.Hide();
            }
        }

        void Update()
        {
            if (Application.isMobilePlatform)
            {
                if (Input.touchCount > 0)
                {
                    var finger = Input.GetTouch(0);
                    if (finger.phase == TouchPhase.Began)
                    {
                        CloseActiveViews();
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    CloseActiveViews();
                }
            }
        }
    }
}
