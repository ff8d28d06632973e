// Stand-in for the Unity engine: the host API and the frame loop (lifecycle calls, coroutines, Invoke, Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Time.deltaTime of one frame.
        private const float FrameStep = 0.02f;

        private class Timer
        {
            public MonoBehaviour Owner;
            public string Method;
            public double At;
            public float Rate;
            public bool Done;
        }

        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<Timer> _timers = new List<Timer>();
        private static readonly List<KeyValuePair<Object, double>> _doomed = new List<KeyValuePair<Object, double>>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static double _fixedPending;

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        // A shorter step is a faster device: some of its frames hold no physics step.
        public static void RunFrame(float step = FrameStep)
        {
            Time.BeginFrame(step);
            Input.BeginFrame();
            SceneManager.RunPending();

            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._isOn && !mb._started && !mb._dying && !mb._destroyed)
                {
                    mb._started = true;
                    IEnumerator routine = Call(mb, "Start") as IEnumerator;
                    if (routine != null && mb._isOn)
                    {
                        mb.StartCoroutine(routine);
                    }
                }
            }

            _fixedPending += Time.deltaTime;
            // Unlike Unity, no maximum delta time limits this catch-up, so a long step runs every
            // whole fixed step that fits in it, with a small tolerance for rounding.
            while (_fixedPending >= Time.fixedDeltaTime - 1e-6)
            {
                _fixedPending -= Time.fixedDeltaTime;
                Time.BeginFixedStep();
                CallAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.EndFixedStep();
            }

            CallAll("Update");
            RunCoroutines();
            RunTimers();
            CallAll("LateUpdate");

            double now = Time.timeAsDouble + 1e-6;
            List<KeyValuePair<Object, double>> due = _doomed.FindAll(e => e.Value <= now);
            _doomed.RemoveAll(e => e.Value <= now);
            foreach (KeyValuePair<Object, double> e in due)
            {
                DestroyNow(e.Key);
            }
            _behaviours.RemoveAll(mb => mb._destroyed);
            Input.EndFrame();
        }

        // An asset root: it and what is parented under it get no callbacks and are not found.
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            go._isAsset = true;
            go._scene = SceneManager.NoScene;
            return go;
        }

        public static void SetApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._destroyed && mb._gameObject.activeInHierarchy)
                {
                    Call(mb, "OnApplicationPause", paused);
                }
            }
        }

        // Back to an empty world at time 0.
        public static void Reset()
        {
            // A second pass takes what OnDestroy calls made.
            for (int pass = 0; pass < 2; pass++)
            {
                foreach (GameObject go in _objects.ToArray())
                {
                    if (go._transform._parent == null)
                    {
                        DestroyNow(go);
                    }
                }
            }
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _timers.Clear();
            _doomed.Clear();
            _fixedPending = 0;
            SceneManager.Reset();
            Resources.Reset();
            Shader.ForgetRegistered();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Time.Reset();
        }

        #region Registry
        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static void Register(MonoBehaviour mb)
        {
            _behaviours.Add(mb);
        }

        // Objects active in the hierarchy, oldest first.
        internal static List<GameObject> LiveObjects()
        {
            return _objects.FindAll(go => go.activeInHierarchy);
        }

        internal static List<GameObject> RootObjects(int scene)
        {
            return _objects.FindAll(go => go._transform._parent == null && go._scene == scene && !go._destroyed);
        }

        // After a change of activity, parent or enabled state: callbacks for the whole subtree.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    mb.Refresh();
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                Refresh(child._gameObject);
            }
        }
        #endregion

        #region Calls by name
        // A method by name, private or inherited; argCount -1 takes one with no or one parameter.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            MethodInfo found;
            if (_methods.TryGetValue((type, name, argCount), out found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    int count = m.GetParameters().Length;
                    if (m.Name == name && !m.IsGenericMethodDefinition && (count == argCount || (argCount < 0 && count <= 1)))
                    {
                        found = m;
                        break;
                    }
                }
            }
            _methods[(type, name, argCount)] = found;
            return found;
        }

        // Calls a script method; an exception is logged as Unity does and the loop goes on.
        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        internal static object Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            return m != null ? Call(mb, m, args.Length > 0 ? args : null) : null;
        }

        private static void CallAll(string name)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (mb._isOn && mb._started && !mb._dying && !mb._destroyed)
                {
                    MethodInfo m = FindMethod(mb.GetType(), name, 0);
                    if (m != null)
                    {
                        Call(mb, m, null);
                    }
                }
            }
        }
        #endregion

        #region Coroutines
        internal static void AddCoroutine(Coroutine c)
        {
            _coroutines.Add(c);
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        internal static void Step(Coroutine c)
        {
            while (!c.Done)
            {
                IEnumerator top = c.Stack.Peek();
                bool more = false;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    // An exception ends the whole coroutine.
                    Debug.LogException(e);
                    c.Done = true;
                    c.Owner._routines.Remove(c);
                }
                if (c.Done)
                {
                    return;
                }
                if (!more)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0)
                    {
                        c.Done = true;
                        c.Owner._routines.Remove(c);
                    }
                    continue;
                }
                object wait = top.Current;
                IEnumerator nested = wait as IEnumerator;
                if (nested != null)
                {
                    c.Stack.Push(nested);
                    continue;
                }
                c.Wait = wait;
                c.WaitFrame = Time.frameCount;
                WaitForSeconds seconds = wait as WaitForSeconds;
                c.ResumeAt = seconds != null ? Time.timeAsDouble + seconds.Seconds : 0;
                return;
            }
        }

        private static void RunCoroutines()
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.Done || c.Owner._destroyed || c.WaitFrame >= Time.frameCount)
                {
                    continue;
                }
                object wait = c.Wait;
                bool ready = wait is WaitForSeconds ? Time.timeAsDouble >= c.ResumeAt - 1e-6
                    : wait is AsyncOperation ? ((AsyncOperation)wait).isDone
                    : true;
                if (ready)
                {
                    Step(c);
                }
            }
            _coroutines.RemoveAll(c => c.Done || c.Owner._destroyed);
        }
        #endregion

        #region Invoke timers
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            _timers.Add(new Timer { Owner = owner, Method = method, At = Time.timeAsDouble + time, Rate = rate });
        }

        // Due calls run whether or not the object is active, as in Unity; a repeating one is due again rate seconds later.
        private static void RunTimers()
        {
            foreach (Timer t in _timers.ToArray())
            {
                if (t.Done || t.Owner._destroyed)
                {
                    t.Done = true;
                    continue;
                }
                if (Time.timeAsDouble < t.At - 1e-6)
                {
                    continue;
                }
                if (t.Rate > 0f)
                {
                    t.At += t.Rate;
                }
                else
                {
                    t.Done = true;
                }
                MethodInfo m = FindMethod(t.Owner.GetType(), t.Method, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Method + " couldn't be called.");
                    t.Done = true;
                    continue;
                }
                Call(t.Owner, m, null);
            }
            _timers.RemoveAll(t => t.Done);
        }
        #endregion

        #region Destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            _doomed.Add(new KeyValuePair<Object, double>(obj, Time.timeAsDouble + delay));
        }

        // OnDisable, then OnDestroy for every script of the tree; the objects then compare equal to null.
        internal static void DestroyNow(Object obj)
        {
            if (obj._dying || obj._destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            Component component = obj as Component;
            if (component is Transform)
            {
                go = component._gameObject;
            }
            if (go == null)
            {
                obj._dying = true;
                MonoBehaviour single = component as MonoBehaviour;
                if (single != null)
                {
                    Retire(single);
                }
                if (component != null)
                {
                    component._gameObject._components.Remove(component);
                }
                obj._destroyed = true;
                return;
            }

            GameObject[] tree = Array.ConvertAll(go.GetComponentsInChildren<Transform>(true), t => t._gameObject);
            foreach (GameObject g in tree)
            {
                g._dying = true;
            }
            List<MonoBehaviour> scripts = new List<MonoBehaviour>();
            foreach (GameObject g in tree)
            {
                foreach (Component c in g._components)
                {
                    c._dying = true;
                    if (c is MonoBehaviour)
                    {
                        scripts.Add((MonoBehaviour)c);
                    }
                }
            }
            foreach (MonoBehaviour mb in scripts)
            {
                mb.TurnOff();
            }
            foreach (MonoBehaviour mb in scripts)
            {
                Retire(mb);
            }
            if (go._transform._parent != null)
            {
                go._transform._parent._children.Remove(go._transform);
            }
            foreach (GameObject g in tree)
            {
                g._destroyed = true;
                foreach (Component c in g._components)
                {
                    c._destroyed = true;
                }
                _objects.Remove(g);
            }
        }

        private static void Retire(MonoBehaviour mb)
        {
            mb.TurnOff();
            mb.StopAllCoroutines();
            if (mb._awoken)
            {
                Call(mb, "OnDestroy");
            }
            mb._destroyed = true;
        }
        #endregion
    }
}
