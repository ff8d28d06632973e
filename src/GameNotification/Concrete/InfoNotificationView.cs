/*
 * Tooltip view that fills every body text with a localized string and is placed at a world
 * position. On show it enables one of four corner variants, picked from the sign of its anchored
 * position. Hiding goes straight to OnCompleteHide, so the timed base unregisters and destroys it.
 * Callers chain SetAnchoredPosition, SetText and SetTime before Show.
 */
using UnityEngine;
using UnityEngine.UI;
using GameNotification.Views;
using System.Collections.Generic;
using System;
using SmartLocalization;

namespace GameNotification.Concrete
{
    /// <summary>
    /// Simple Tutor tip
    /// </summary>
    public class InfoNotificationView : TimedNotificationView
    {
        [SerializeField]
        Text[] _bodies;

        [SerializeField]
        RectTransform _rect;

        [SerializeField]
        List<InfoContainer> _containers;

        public InfoNotificationView SetText(string bodyTxt)
        {
            foreach (var b in _bodies)
            {
                // Looks the key up in LanguageManager; a null or empty result falls back to
                // showing the key itself.
                var t = LanguageManager.Instance.GetTextValue(bodyTxt);
                if (string.IsNullOrEmpty(t)) t = bodyTxt;
                b.text = t;
            }
            return this;
        }

        /// <summary>
        /// Despite the name, this sets the world position, and the Vector2 becomes a Vector3 with a
        /// z of 0. Show then reparents the view while keeping that world position.
        /// </summary>
        public InfoNotificationView SetAnchoredPosition(Vector2 pos)
        {
            _rect.position = pos;
            return this;
        }

        protected override void OnHide()
        {
            OnCompleteHide();
        }

        protected override void OnShow()
        {
            SelectSubView();
        }

        void SelectSubView()
        {
            //reset
            foreach (var c in _containers)
            {
                c.View.gameObject.SetActive(false);
            }

            InfoContainer display = null;

            var canvaRect = _rect.root as RectTransform;
            // The quadrant comes from anchoredPosition after Show has reparented the view. An x of
            // 0 or more picks a right variant and a y above 0 a top one, so (0, 0) gives
            // RightBottom and (-10, 5) gives LeftTop.
            if (_rect.anchoredPosition.x >= 0)
            {
                if (_rect.anchoredPosition.y > 0)
                {
                    display = _containers.Find(c => c.PositionID == InfoPositionType.RightTop);
                }
                else
                {
                    display = _containers.Find(c => c.PositionID == InfoPositionType.RightBottom);
                }
            }
            else
            {
                if (_rect.anchoredPosition.y > 0)
                {
                    display = _containers.Find(c => c.PositionID == InfoPositionType.LeftTop);
                }
                else
                {
                    display = _containers.Find(c => c.PositionID == InfoPositionType.LeftBottom);
                }
            }

            // With no matching container, every variant stays hidden after the reset above.
            if (display != null)
            {
                display.View.SetActive(true);
            }
        }

        #region/* Related Classes */
        [Serializable]
        internal class InfoContainer
        {
            public GameObject View;
            public InfoPositionType PositionID;
        }

        public enum InfoPositionType
        {
            LeftTop,
            LeftBottom,
            RightTop,
            RightBottom
        }


        #endregion
    }
}
