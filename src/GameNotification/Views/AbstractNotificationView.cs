/*
 * Base for notification views. Construct must supply the controller before Show, which registers
 * the view, hiding any others, and then calls OnShow. Hide only calls OnHide; subclasses decide
 * when to call OnCompleteHide.
 */
using UnityEngine;
using GameNotification;

namespace GameNotification.Views
{
    public abstract class AbstractNotificationView : MonoBehaviour, INotificationView
    {
        //internal props
        protected INotificationUIController _uiController;
        public void Construct(INotificationUIController controller)
        {
            _uiController = controller;
        }

        //public
        public virtual void Show()
        {
            _uiController.Add(this);
            OnShow();
        }

        public virtual void Hide()
        {
            OnHide();
        }

        //abstract (no async support here)
        protected abstract void OnShow();
        protected abstract void OnHide();
        protected virtual void OnCompleteShow()
        {
        }
        protected virtual void OnCompleteHide()
        {
        }
    }
}
