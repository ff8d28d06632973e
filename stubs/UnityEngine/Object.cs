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

        /// <summary>
        /// Ids in this stub count up from 1 for every object, whereas Unity gives objects created
        /// at run time negative ids.
        /// </summary>
        private readonly int _instanceId = Interlocked.Increment(ref _lastId);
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

        // Takes the object's root out of its scene, so that unloading the scene keeps it.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?._gameObject;
            if (go != null)
            {
                // For a child object this stub moves its whole root out of the scene, whereas
                // Unity applies DontDestroyOnLoad only to root GameObjects and logs a warning for
                // any other.
                go._transform.root._gameObject._scene = SceneManagement.SceneManager.DontDestroyScene;
            }
        }

        // Live components (or GameObjects) on objects active in the hierarchy; no assets.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go is T)
                {
                    found.Add(go as T);
                    continue;
                }
                foreach (Component c in go._components)
                {
                    if (c is T && !c._destroyed)
                    {
                        found.Add(c as T);
                    }
                }
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : null;
        }
    }
}
