/*
 * Keeps a label showing Wallet.Gold. It subscribes to Wallet.OnGoldChanged while enabled and
 * refreshes at once on enable, so the text is current even before the first change.
 */
using UnityEngine;
using UnityEngine.UI;

using Core;

namespace GameUI.Misc
{
    public class GoldUIView : MonoBehaviour
    {

        [SerializeField] private Text _label = null;

        private void OnEnable()
        {
            Wallet.OnGoldChanged += OnGoldChangedHandler;
            OnGoldChangedHandler();
        }

        private void OnDisable()
        {
            Wallet.OnGoldChanged -= OnGoldChangedHandler;
        }

        private void OnGoldChangedHandler()
        {
            _label.text = Wallet.Gold.ToString();
        }
    }
}
