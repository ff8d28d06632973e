/*
 * Ties the info button to one tank: it shows only when the base check passes and
 * GetActiveSum(_tankID) is false, and showing also fires _completeEvent.
 */
using UnityEngine;

namespace GameNotification.Concrete.Buttons
{
    public class TankInfoButton : InfoProxyButton
    {
        [SerializeField] int _tankID;

        protected override bool NeedShow()
        {
            var res = base.NeedShow();
            //если танк не открыт, то показать надо
            res &= !StatsManager.Instance.GetActiveSum(_tankID);
            return res;
        }

        protected override void OnShow()
        {
            base.OnShow();
            _completeEvent.Invoke();
        }
    }
}
