// Stand-in for the Unity engine: UnityEngine.Object (names, ids, fake null, Destroy, Find) and HideFlags.
using System;
using System.Collections.Generic;
using System.Threading;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        DontSave = 52
    }

    public partial class Object
    {
        private static int _lastId;

        private int _instanceId = Interlocked.Increment(ref _lastId);
        internal string _name = "";
        private HideFlags _hideFlags;
        // Destroy has started (callbacks running) / is done: the object then compares equal to null.
        internal bool _dying;
        internal bool _destroyed;

        // A component shares its GameObject's name.
        public string name
        {
            get
            {
                Component c = this as Component;
                return c != null && c._gameObject != null ? c._gameObject._name : _name;
            }
            set
            {
                Component c = this as Component;
                if (c != null && c._gameObject != null)
                {
                    c._gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public HideFlags hideFlags { get { return _hideFlags; } set { _hideFlags = value; } }

        public int GetInstanceID()
        {
            // A copy made without a constructor gets its id here.
            if (_instanceId == 0)
            {
                Interlocked.CompareExchange(ref _instanceId, Interlocked.Increment(ref _lastId), 0);
            }
            return _instanceId;
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o._destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            return (other == null || o != null) && this == o;
        }

        public override int GetHashCode()
        {
            return GetInstanceID();
        }

        public override string ToString()
        {
            return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";
        }

        // Removed at the end of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                EngineHost.ScheduleDestroy(obj, t);
            }
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.DestroyNow(obj);
            }
        }

        // Marks the object's scene as kept (only LoadScene in Single mode unloads scenes wholesale).
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target)._gameObject : null);
            if (go != null)
            {
                go._transform.root._gameObject._scene = SceneManagement.SceneManager.DontDestroyScene;
            }
        }

        // Live components (or GameObjects) on objects active in the hierarchy; no assets.
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (type.IsInstanceOfType(c) && !c._destroyed)
                    {
                        found.Add(c);
                    }
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }
}
