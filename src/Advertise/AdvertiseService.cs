/*
 * Runs the game's ad flow: it starts the ad SDK, creates interstitial and rewarded-video
 * requesters that report into two AdCallback instances, and keeps re-requesting missing ads in a
 * coroutine. Showing a rewarded video records which reward is pending. The SDK's finished callback
 * sets a flag, and Update later consumes it to run the matching rewardsList entry and raise
 * OnRewardRecieved. Returning from an application pause may show an interstitial if the pause
 * outlasted a random threshold.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FyberPlugin;

namespace Advertise
{
    public class AdvertiseService : SingletonMonoBehaviour<AdvertiseService>
    {
        private const string APP_ID = "YOUR_APP_ID";
        private const string SECURITY_TOKEN = "YOUR_SECURITY_TOKEN";
        /// <summary>
        /// An OK rewarded-video result must carry this message for the reward to be granted.
        /// </summary>
        private const string AD_COMPLETE_RESULT = "CLOSE_FINISHED";
        private const int AD_REWARD = 100;
        private const bool IS_TEST = false;

        public enum RewardType
        {
            /// <summary>
            /// The integer values double as indices into rewardsList, so the order of the two must
            /// stay aligned.
            /// </summary>
            NONE = 0,
            CoinsByAD,
            Upgrade,
            Energy
        }

        AdCallback _interstitialCallback = new AdCallback(AdFormat.INTERSTITIAL);
        AdCallback _rewardCallback = new AdCallback(AdFormat.REWARDED_VIDEO);

        InterstitialRequester _interstitialRequester;
        RewardedVideoRequester _rewardVideoRequester;

        [SerializeField]
        private bool _showOnStart = false;
        private bool _getReward = false;
        private bool _isLaunchAd = false;
        private bool _ignoreADAfterPause = false;
        private DateTime _pauseTime;

        public event Action<RewardType> OnRewardRecieved;

        public bool IsRewardVideoLoaded { get { return _rewardCallback.IsAvailable(); } }

        private RewardType _rewardId;

        /// <summary>
        /// Indexed by (int)RewardType in Update: 0 only logs, 1 adds AD_REWARD (100) gold, 2 only
        /// logs and 3 adds energy.
        /// </summary>
        private List<Action> rewardsList = new List<Action>()
        {
            () =>
            {
                Debug.Log("No reward!");
            },
            () =>
            {
                Debug.Log("Coins by reward");
                Wallet.AddGold(AD_REWARD);
            },
            () =>
            {
                Debug.Log("Called upgrade event");
            },
            () =>
            {
                Debug.Log("Called energy event");
                EnergyManager.Instance.AddEnergy();
            },
            () =>
            {
                Debug.Log("Called buyTank event");
            }
        };

        protected override void OnAwake()
        {
        }

        void Start()
        {
            StartCoroutine(Initialize());
        }

        void OnEnable()
        {
            // Paired with the removals in OnDisable, so a re-enabled service is not subscribed
            // twice.
            FyberCallback.NativeError += NativeErrorHandler;
            FyberCallback.AdFinished += AdFinishedHandler;
        }

        void OnDisable()
        {
            FyberCallback.NativeError -= NativeErrorHandler;
            FyberCallback.AdFinished -= AdFinishedHandler;
        }

        IEnumerator Initialize()
        {
            FyberLogger.EnableLogging(false);

            Fyber.With(APP_ID)
                         .WithSecurityToken(SECURITY_TOKEN)
                         .Start();

            // The requesters are created only after this 11 s real-time wait. Anything that needs
            // them, including the show-on-start interstitial and the auto-load loop, starts after
            // it.
            yield return new WaitForSecondsRealtime(11);

            _interstitialRequester = InterstitialRequester.Create().WithCallback(_interstitialCallback);
            _rewardVideoRequester = RewardedVideoRequester.Create().WithCallback(_rewardCallback).NotifyUserOnCompletion(false);

            // These are the initial requests; the auto-load loop below re-requests only formats
            // whose callback has nothing cached.
            _interstitialRequester.Request();
            _rewardVideoRequester.Request();
            if (_showOnStart) ShowSkipableAds();

            _autoLoadingIE = AutoLoadAdCoroutine();
            StartCoroutine(_autoLoadingIE);
        }

        IEnumerator _autoLoadingIE;

        IEnumerator AutoLoadAdCoroutine()
        {
            while (true)
            {
                yield return new WaitForSecondsRealtime(7);
                // With no network, the iteration is skipped and retried after the next 7-second
                // wait.
                if (Application.internetReachability == NetworkReachability.NotReachable) continue;
                if (!_interstitialCallback.IsAvailable()) _interstitialRequester.Request();
                if (!_rewardCallback.IsAvailable()) _rewardVideoRequester.Request();
            }
        }

        public void ShowNonSkipableAds()
        {
        }

        public bool ShowSkipableAds()
        {
            return _interstitialCallback.Run();
        }

        public void ShowRewardedVideo(RewardType id)
        {
            if (IsRewardVideoLoaded)
            {
                // The pending reward is stored before the ad starts because AdFinishedHandler does
                // not receive it; Update reads it once the completion flag is set.
                _rewardId = id;
                _isLaunchAd = _rewardCallback.Run();
            }
            else
            {
                Debug.LogFormat("reward {0} not loaded or already showing", id.ToString());
            }
        }

        private void Update()
        {
            // Granting the reward clears the flag, so one completion pays out only once.
            if (_getReward)
            {
                _isLaunchAd = false;
                _getReward = false;

                Debug.Log("onRewardedInvoke rewardsList " + _rewardId);
                rewardsList[(int)_rewardId].Invoke();

                if (OnRewardRecieved != null)
                    OnRewardRecieved(_rewardId);
            }
        }

        float GetRandomPauseTime()
        {
            float min = 5;
            float max = 15;
            // Random.Range with floats returns a value from 5 to 15 seconds, both ends included.
            return UnityEngine.Random.Range(min, max);
        }

        public void SetIgnoreADAfterPause(bool state)
        {
            _ignoreADAfterPause = state;
        }

        void OnApplicationPause(bool isPaused)
        {
            if (!isPaused)
            {
                // The ignore flag is one-shot: it skips a single resume and is then reset.
                if (_ignoreADAfterPause)
                {
                    Debug.Log("!!!Pause ignored");
                    SetIgnoreADAfterPause(false);
                    return;
                }

                TimeSpan pauseDuration = DateTime.Now - _pauseTime;
                Debug.Log("!!!CheckTime:" + pauseDuration.TotalSeconds);

                // Example: a 10-second pause against a drawn threshold of 12.3 shows nothing;
                // against 7.1 it tries an interstitial, which appears only if one is cached.
                if (pauseDuration.TotalSeconds >= GetRandomPauseTime())
                {
                    Debug.Log("!!!try call skipable ads");
                    ShowSkipableAds();
                }
            }
            else
            {
                // Recorded on pause so the resume branch can measure the time spent away.
                _pauseTime = DateTime.Now;
            }
        }

        void NativeErrorHandler(string msg)
        {
            Debug.Log("AD_SERVICE ERR::" + msg);
        }

        void AdFinishedHandler(AdResult result)
        {
            Debug.LogFormat("AD COMPLETE::TYPE:{0}; STATUS:{1}; MSG:{2}", result.AdFormat.ToString(), result.Status.ToString(), result.Message);

            // Only an OK rewarded video whose message equals AD_COMPLETE_RESULT earns a reward,
            // but any OK rewarded result still triggers a new request.
            if (result.AdFormat == AdFormat.REWARDED_VIDEO && result.Status == AdStatus.OK)
            {
                if (result.Message == AD_COMPLETE_RESULT)
                {
                    _getReward = true;
                }

                _rewardVideoRequester.Request();
            }
        }

        public void BtnShowInterstitital()
        {
            ShowSkipableAds();
        }

        public void BtnShowRewarded()
        {
            ShowRewardedVideo(RewardType.NONE);
        }

        public void BtnShowTestSuite()
        {
            IntegrationAnalyzer.ShowTestSuite();
        }
    }
}
