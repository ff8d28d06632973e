// Stand-in for the Unity engine: MonoBehaviour (lifecycle state, coroutines, Invoke) and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        // OnEnable has run and OnDisable has not: the script takes part in the loop.
        internal bool _isOn;
        internal bool _started;
        internal readonly List<Coroutine> _routines = new List<Coroutine>();

        // Brings the callbacks in line with the object's state: Awake once active, then OnEnable/OnDisable.
        internal void Refresh()
        {
            if (_destroyed || _dying)
            {
                return;
            }
            bool active = _gameObject.activeInHierarchy;
            if (active && !_awoken)
            {
                _awoken = true;
                EngineHost.Register(this);
                EngineHost.Call(this, "Awake");
                if (_destroyed || _dying)
                {
                    return;
                }
                active = _gameObject.activeInHierarchy;
            }
            bool on = active && _enabled;
            if (on && !_isOn)
            {
                _isOn = true;
                EngineHost.Call(this, "OnEnable");
            }
            else if (!on)
            {
                TurnOff();
            }
            if (!active)
            {
                StopAllCoroutines();
            }
        }

        // OnDisable, when OnEnable has run.
        internal void TurnOff()
        {
            if (_isOn)
            {
                _isOn = false;
                EngineHost.Call(this, "OnDisable");
            }
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }

        #region Coroutines
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = EngineHost.FindMethod(GetType(), methodName, 0);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }

        // Runs at once up to the first yield, as in Unity.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            _routines.Add(c);
            EngineHost.Step(c);
            if (!c.Done)
            {
                EngineHost.AddCoroutine(c);
            }
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Stop(c => c.Routine == routine);
        }

        public void StopAllCoroutines()
        {
            Stop(c => true);
        }

        private void Stop(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in _routines.FindAll(match))
            {
                c.Done = true;
            }
            _routines.RemoveAll(c => c.Done);
        }
        #endregion

        #region Invoke
        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }
        #endregion
    }

    public class YieldInstruction
    {
    }

    // A running coroutine: a stack of enumerators (nested IEnumerators run inside it) and what it waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal object Wait;
        internal int WaitFrame;
        internal double ResumeAt;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    // Unity's custom yield: driven as a nested enumerator that waits while keepWaiting.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    // Counts unscaled time from its creation.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < _until; } }
    }

    public class AsyncOperation : YieldInstruction
    {
        private bool _isDone;

        public bool isDone { get { return _isDone; } }

        internal void Finish()
        {
            _isDone = true;
        }
    }
}
