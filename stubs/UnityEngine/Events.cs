// Stand-in for the Unity engine: UnityEvent and UnityAction (listeners added in code).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        // Instantiate copies them with the event, as it would the listeners set in the inspector.
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            _listeners.Add(call);
        }

        // Over a copy, so a listener may add listeners while the event runs.
        public void Invoke()
        {
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }
}
