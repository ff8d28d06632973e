/*
 * UI bridge that forwards button presses to the AdvertiseService singleton. When enabled in the
 * inspector, it also keeps the button interactable only while a rewarded video is loaded.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Advertise
{
    public class AdButton : MonoBehaviour
    {
        [SerializeField]
        private bool _checkRewardAvailability = false;
        [SerializeField]
        private Button _button = null;

        private void Start()
        {
            // Polls every 2 seconds, starting immediately.
            if (_checkRewardAvailability) InvokeRepeating("CheckState", 0f, 2f);
        }

        private void CheckState()
        {
            _button.interactable = AdvertiseService.Instance.IsRewardVideoLoaded;
        }

        public void ShowRewarded(int rewardID)
        {
            // The integer is cast with no range check; 1 maps to CoinsByAD and 3 to Energy.
            AdvertiseService.RewardType rewardType = (AdvertiseService.RewardType)rewardID;
            AdvertiseService.Instance.ShowRewardedVideo(rewardType);
        }

        public void ShowSkipable()
        {
            AdvertiseService.Instance.ShowSkipableAds();
        }

        public void ShowNonSkipable()
        {
            AdvertiseService.Instance.ShowNonSkipableAds();
        }
    }
}
