// Stand-in for the Fyber ads plug-in: a plain ad network whose requests always find an ad and whose ads play to the end at once.
using System;
using UnityEngine;

namespace FyberPlugin
{
    public enum AdFormat
    {
        INTERSTITIAL,
        REWARDED_VIDEO
    }

    public enum AdStatus
    {
        OK,
        Error
    }

    public class Fyber
    {
        private static Fyber _started;

        private readonly string _appId;
        private string _securityToken;

        private Fyber(string appId)
        {
            _appId = appId;
        }

        internal static bool IsStarted { get { return _started != null; } }

        public static Fyber With(string appId)
        {
            return new Fyber(appId);
        }

        public Fyber WithSecurityToken(string securityToken)
        {
            _securityToken = securityToken;
            return this;
        }

        public void Start()
        {
            _started = this;
            FyberLogger.Log("started for app " + _appId);
        }

        internal static string Describe()
        {
            return _started == null ? "not started" : "app " + _started._appId + (_started._securityToken == null ? "" : ", with security token");
        }
    }

    public static class FyberLogger
    {
        private static bool _enabled;

        public static void EnableLogging(bool enable)
        {
            _enabled = enable;
        }

        internal static void Log(string message)
        {
            if (_enabled) Debug.Log("[Fyber] " + message);
        }
    }

    public static class IntegrationAnalyzer
    {
        // No test suite screen here: its report goes to the log.
        public static void ShowTestSuite()
        {
            Debug.Log("[Fyber] test suite: " + Fyber.Describe());
        }
    }

    public interface RequestCallback
    {
        void OnAdAvailable(Ad ad);
        void OnAdNotAvailable(AdFormat adFormat);
        void OnRequestError(RequestError error);
    }

    public class RequestError
    {
        public RequestError(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }

    public abstract class Requester<T> where T : Requester<T>
    {
        private RequestCallback _callback;
        protected bool _notifyUser;

        protected abstract AdFormat Format { get; }

        public T WithCallback(RequestCallback callback)
        {
            _callback = callback;
            return (T)this;
        }

        // The network always has an ad in stock once the SDK has started.
        public void Request()
        {
            if (_callback == null) return;
            if (!Fyber.IsStarted)
            {
                _callback.OnRequestError(new RequestError("Fyber SDK not started"));
                return;
            }
            FyberLogger.Log("ad available: " + Format);
            _callback.OnAdAvailable(new Ad(Format, _notifyUser));
        }
    }

    public class InterstitialRequester : Requester<InterstitialRequester>
    {
        protected override AdFormat Format { get { return AdFormat.INTERSTITIAL; } }

        public static InterstitialRequester Create()
        {
            return new InterstitialRequester();
        }
    }

    public class RewardedVideoRequester : Requester<RewardedVideoRequester>
    {
        protected override AdFormat Format { get { return AdFormat.REWARDED_VIDEO; } }

        public static RewardedVideoRequester Create()
        {
            return new RewardedVideoRequester();
        }

        public RewardedVideoRequester NotifyUserOnCompletion(bool notifyUser)
        {
            _notifyUser = notifyUser;
            return this;
        }
    }

    public class Ad
    {
        private readonly bool _notifyUser;

        internal Ad(AdFormat format, bool notifyUser)
        {
            AdFormat = format;
            _notifyUser = notifyUser;
        }

        public AdFormat AdFormat { get; private set; }

        // Each ad is watched to its end at once.
        public void Start()
        {
            FyberLogger.Log("ad shown: " + AdFormat);
            // Where the real SDK shows the user a notice once the video completes, this stub only
            // writes a line to the log.
            if (_notifyUser) Debug.Log("[Fyber] Thanks for watching!");
            // Unlike the real SDK, which reports after the user closes the ad, the result is
            // raised inside Start before it returns, so AdFinished handlers run within the
            // caller's own call to Start.
            FyberCallback.RaiseAdFinished(new AdResult(AdFormat, AdStatus.OK, "CLOSE_FINISHED"));
        }
    }

    public class AdResult
    {
        public AdResult(AdFormat format, AdStatus status, string message)
        {
            AdFormat = format;
            Status = status;
            Message = message;
        }

        public AdFormat AdFormat { get; private set; }
        public AdStatus Status { get; private set; }
        public string Message { get; private set; }
    }

    public static class FyberCallback
    {
        // Never raised: the ads here do not fail.
        public static event Action<string> NativeError;
        public static event Action<AdResult> AdFinished;

        internal static void RaiseAdFinished(AdResult result)
        {
            if (AdFinished != null) AdFinished(result);
        }
    }
}
