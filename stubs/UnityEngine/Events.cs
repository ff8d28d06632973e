// Stand-in for the Unity engine: UnityEvent and UnityAction (listeners added in code).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Instantiate copies them with the event, as it would the listeners set in the inspector.
        private List<Delegate> _listeners;

        private List<Delegate> Listeners
        {
            get { return _listeners ?? (_listeners = new List<Delegate>()); }
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        protected void Add(Delegate listener)
        {
            Listeners.Add(listener);
        }

        protected void Remove(Delegate listener)
        {
            Listeners.Remove(listener);
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Snapshot()
        {
            return Listeners.ToArray();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void RemoveListener(UnityAction call) { Remove(call); }

        public void Invoke()
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction)listener)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void RemoveListener(UnityAction<T0> call) { Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate listener in Snapshot())
            {
                ((UnityAction<T0>)listener)(arg0);
            }
        }
    }
}
