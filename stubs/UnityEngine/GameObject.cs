// Stand-in for the Unity engine: GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        // A prefab root made by the host: it and everything under it is an asset.
        internal bool _isAsset;
        // The scene of a root object.
        internal int _scene;
        private string _tag = "Untagged";
        private int _layer;

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            _name = name;
            _scene = SceneManager.BuildingScene;
            bool rect = Array.Exists(components, t => typeof(RectTransform).IsAssignableFrom(t));
            _transform = rect ? new RectTransform() : new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            EngineHost.Register(this);
            foreach (Type t in components)
            {
                AddComponent(t);
            }
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _activeSelf; } }
        /// <summary>
        /// Any int is kept in this stub, while Unity accepts only layers 0 to 31 and logs an error
        /// for others.
        /// </summary>
        public int layer { get { return _layer; } set { _layer = value; } }
        /// <summary>
        /// Any string is accepted here, whereas Unity throws when the tag is not defined in its tag
        /// list.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }

        // Active itself and under active parents, not destroyed, and not part of an asset.
        public bool activeInHierarchy
        {
            get
            {
                Transform t = _transform;
                while (true)
                {
                    if (!t._gameObject._activeSelf || t._gameObject._destroyed)
                    {
                        return false;
                    }
                    if (t._parent == null)
                    {
                        return !t._gameObject._isAsset;
                    }
                    t = t._parent;
                }
            }
        }

        // Active along the parent chain, assets included (what GetComponentInChildren looks at).
        internal bool ActiveChain
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                {
                    if (!t._gameObject._activeSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf != value)
            {
                _activeSelf = value;
                EngineHost.Refresh(this);
            }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        #region Components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        // Required components come first; on a live active object Awake and OnEnable run at once.
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            // The transform (plain or Rect) is made with the object.
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return _transform;
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.Refresh();
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            return _components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
        }

        // Depth first from this object; inactive objects only when asked.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            if (includeInactive || ActiveChain)
            {
                CollectInChildren(includeInactive, found);
            }
            return found.ToArray();
        }

        private void CollectInChildren<T>(bool includeInactive, List<T> found)
        {
            found.AddRange(GetComponents<T>());
            foreach (Transform child in _transform._children)
            {
                if (includeInactive || child._gameObject._activeSelf)
                {
                    child._gameObject.CollectInChildren(includeInactive, found);
                }
            }
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            if (!ActiveChain)
            {
                return default(T);
            }
            for (Transform t = _transform; t != null; t = t._parent)
            {
                T c = t._gameObject.GetComponent<T>();
                if (c != null)
                {
                    return c;
                }
            }
            return default(T);
        }
        #endregion

        #region Messages
        // Calls the method by name on every MonoBehaviour of this object, enabled or not (no receiver is no error).
        internal void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                // Unity's default RequireReceiver option logs an error when no component has the
                // method, while this stub stays silent; only methods with no or one parameter are
                // matched.
                MethodInfo m = mb != null && !mb._destroyed ? EngineHost.FindMethod(mb.GetType(), methodName, -1) : null;
                if (m != null)
                {
                    EngineHost.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
        }
        #endregion

        #region Find
        // An active object by name.
        public static GameObject Find(string name)
        {
            // The name is compared whole, whereas Unity also accepts a path with slashes through
            // the hierarchy.
            return EngineHost.LiveObjects().Find(go => go._name == name);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // An undefined tag gives an empty array in this stub, unlike Unity, which throws.
            return EngineHost.LiveObjects().FindAll(go => go._tag == tag).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return EngineHost.LiveObjects().Find(go => go._tag == tag);
        }

        #endregion
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject { get { return _gameObject; } }
        public Transform transform { get { return _gameObject._transform; } }
        public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

        public bool CompareTag(string tag) { return _gameObject.CompareTag(tag); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return _gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;
                    MonoBehaviour mb = this as MonoBehaviour;
                    if (mb != null)
                    {
                        mb.Refresh();
                    }
                }
            }
        }
    }
}
