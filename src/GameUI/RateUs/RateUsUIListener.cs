/*
 * Forwards Show calls, for example from a UI event, to the RateUsUIController singleton.
 */
using UnityEngine;

namespace GameUI.RateUs
{
    public class RateUsUIListener : MonoBehaviour
    {
        public void Show()
        {
            RateUsUIController.Instance.Show();
        }
    }
}
