// Stand-in for the Unity engine: Time (simulated), Debug, Application, Screen and PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    // Advanced by the frame loop; nothing here reads the wall clock.
    public static class Time
    {
        private const float FixedStep = 0.02f;

        private static double _time;
        private static double _fixedTime;
        private static float _deltaTime;
        private static bool _inFixedStep;
        private static int _frameCount;

        // Inside FixedUpdate, time and deltaTime are those of the fixed step, as in Unity.
        public static float time { get { return (float)timeAsDouble; } }
        internal static double timeAsDouble { get { return _inFixedStep ? _fixedTime : _time; } }
        public static float deltaTime { get { return _inFixedStep ? FixedStep : _deltaTime; } }
        public static float fixedDeltaTime { get { return FixedStep; } }
        // Time is never scaled here, so the unscaled clock is the frame clock.
        public static float unscaledDeltaTime { get { return _deltaTime; } }
        /// <summary>
        /// Unlike Unity, which measures real time since startup, this stub returns the simulated
        /// frame clock, so it only moves when the host runs a frame.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)_time; } }
        // Only a single (not additive) load restarts it, and there is none here.
        public static float timeSinceLevelLoad { get { return (float)_time; } }
        public static int frameCount { get { return _frameCount; } }

        internal static void BeginFrame(float step)
        {
            _frameCount++;
            _deltaTime = step;
            _time += step;
        }

        internal static void BeginFixedStep()
        {
            _fixedTime += FixedStep;
            _inFixedStep = true;
        }

        internal static void EndFixedStep()
        {
            _inFixedStep = false;
        }

        internal static void Reset()
        {
            _time = _fixedTime = 0;
            _deltaTime = 0f;
            _frameCount = 0;
        }
    }

    // Each line goes to Console.Out, marked with its kind unless it is a plain log.
    public static class Debug
    {
        private static readonly object _lock = new object();

        public static void Log(object message) { Write("", message, ""); }
        public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args), ""); }
        public static void LogError(object message) { Write("[Error] ", message, ""); }
        public static void LogErrorFormat(string format, params object[] args) { Write("[Error] ", string.Format(format, args), ""); }

        public static void LogException(Exception exception)
        {
            Write("[Exception] ", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        private static void Write(string prefix, object message, string stackTrace)
        {
            string text = message != null ? message.ToString() : "Null";
            lock (_lock)
            {
                Console.Out.WriteLine(prefix + text + (stackTrace.Length > 0 ? Environment.NewLine + stackTrace : ""));
            }
        }
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2
    }

    public static class Application
    {
        // The machine's UI language; the host may set another.
        public static SystemLanguage systemLanguage { get; set; } = DetectLanguage();
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// Always false in this stub, whereas Unity returns true in players built for handheld
        /// devices such as Android and iOS.
        /// </summary>
        public static bool isMobilePlatform { get { return false; } }

        public static NetworkReachability internetReachability
        {
            // This stub never reports Unity's carrier data network state, which is value 1 in
            // Unity's enum and is left out here; any available network interface counts as a local
            // area network.
            get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
        }

        public static void Quit()
        {
            // Only logs a line here, whereas Unity closes the running player.
            Debug.Log("Application.Quit");
        }

        private static SystemLanguage DetectLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            while (!culture.IsNeutralCulture && culture.Parent != CultureInfo.InvariantCulture && !culture.Equals(CultureInfo.InvariantCulture))
            {
                culture = culture.Parent;
            }
            SystemLanguage language;
            return Enum.TryParse(culture.EnglishName, out language) ? language : SystemLanguage.Unknown;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    // Kept in memory for the run.
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static void DeleteAll()
        {
            lock (_values)
            {
                _values.Clear();
            }
        }

        // A key stored with another type reads as the default, as in Unity.
        private static T Get<T>(string key, T defaultValue)
        {
            lock (_values)
            {
                object value;
                return _values.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
            }
        }

        private static void Set(string key, object value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }
    }
}
