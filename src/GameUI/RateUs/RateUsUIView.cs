/*
 * Handles the three answer buttons of the rate-us window. Each button raises an event with the
 * answer's name, stores the answer through RateUsUIController.SetState, which also blocks further
 * automatic shows this session, and then hides the menu. Only Yes also opens the store page.
 */
using Core;

namespace GameUI.RateUs
{
    public sealed class RateUsUIView : UnityEngine.MonoBehaviour
    {
        public void Btn_Yes()
        {
            var state = RateUsState.Yes;
            EventManager.Instance.RaiseRateUsPickAnswer(state.ToString());
            RateUsUIController.Instance.SetState(state);
            RateUsUIController.Instance.RedirectToStore();
            RateUsUIController.Instance.Hide();
        }

        public void Btn_No()
        {
            var state = RateUsState.No;
            EventManager.Instance.RaiseRateUsPickAnswer(state.ToString());
            RateUsUIController.Instance.SetState(state);
            RateUsUIController.Instance.Hide();
        }

        public void Btn_Later()
        {
            var state = RateUsState.Later;
            EventManager.Instance.RaiseRateUsPickAnswer(state.ToString());
            RateUsUIController.Instance.SetState(state);
            RateUsUIController.Instance.Hide();
        }
    }
}
