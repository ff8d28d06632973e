// Stand-in for the Unity engine: Input and CrossPlatformInputManager, reading state that the host sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        UpArrow = 273,
        DownArrow = 274
    }

    public enum TouchPhase
    {
        Began = 0
    }

    public struct Touch
    {
        public TouchPhase phase { get; }
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        private static readonly HashSet<string> _pressed = new HashSet<string>();
        private static readonly HashSet<string> _down = new HashSet<string>();
        private static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        private static Vector3 _acceleration;

        #region Host side
        // Kept until set again.
        public static void SetAxis(string name, float value)
        {
            _axes[name] = value;
        }

        // GetButtonDown is true during the next frame only. "Mouse0" is the left mouse button.
        public static void PressButton(string name)
        {
            _pressed.Add(name);
        }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held)
            {
                _keys.Add(key);
            }
            else
            {
                _keys.Remove(key);
            }
        }

        public static void SetAcceleration(Vector3 acceleration)
        {
            _acceleration = acceleration;
        }
        #endregion

        public static float GetAxis(string axisName)
        {
            float value;
            // An axis that was never set gives 0 in this stub, whereas Unity throws an
            // ArgumentException for an axis name that is not set up in its input settings.
            return _axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static bool GetButtonDown(string buttonName) { return _down.Contains(buttonName); }
        public static bool GetKey(KeyCode key) { return _keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return _down.Contains("Mouse" + button); }
        public static Vector3 acceleration { get { return _acceleration; } }
        /// <summary>
        /// The count is fixed at 0 in this stub, so no touch is ever reported, unlike Unity, which
        /// counts the fingers currently on the screen.
        /// </summary>
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            throw new ArgumentException("Index out of bounds.");
        }

        internal static void BeginFrame()
        {
            _down.Clear();
            _down.UnionWith(_pressed);
            _pressed.Clear();
        }

        internal static void EndFrame()
        {
            _down.Clear();
        }

        internal static void Reset()
        {
            _axes.Clear();
            _pressed.Clear();
            _down.Clear();
            _keys.Clear();
            _acceleration = Vector3.zero;
        }
    }
}

namespace UnityStandardAssets.CrossPlatformInput
{
    // The on-screen controls' virtual axes and buttons, which the controls set (here the host). They
    // are kept beside Input's own, so a button pressed before a frame is down during it.
    public static class CrossPlatformInputManager
    {
        private const string VIRTUAL = "Virtual ";

        public static void SetAxis(string name, float value)
        {
            Input.SetAxis(VIRTUAL + name, value);
        }

        public static void SetButtonDown(string name)
        {
            Input.PressButton(VIRTUAL + name);
        }

        public static float GetAxis(string name)
        {
            return Input.GetAxis(VIRTUAL + name);
        }

        public static bool GetButtonDown(string name)
        {
            return Input.GetButtonDown(VIRTUAL + name);
        }
    }
}
