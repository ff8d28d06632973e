// Stand-in for the Unity engine: GameObject, Component and Behaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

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

        public GameObject() : this("New Game Object")
        {
        }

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
        public int layer { get { return _layer; } set { _layer = value; } }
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
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) == null)
                    {
                        AddComponent(t);
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType == typeof(RectTransform) && !(_transform is RectTransform))
                {
                    ReplaceTransform(new RectTransform());
                }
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

        private void ReplaceTransform(Transform t)
        {
            Transform old = _transform;
            t._gameObject = this;
            t._localPosition = old._localPosition;
            t._localRotation = old._localRotation;
            t._localScale = old._localScale;
            t._parent = old._parent;
            if (t._parent != null)
            {
                t._parent._children[t._parent._children.IndexOf(old)] = t;
            }
            foreach (Transform child in old._children)
            {
                child._parent = t;
                t._children.Add(child);
            }
            _components[_components.IndexOf(old)] = t;
            _transform = t;
            old._destroyed = true;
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

        public Component[] GetComponents(Type type)
        {
            return _components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
        }

        // Depth first from this object; inactive objects only when asked.
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            if (includeInactive || ActiveChain)
            {
                CollectInChildren(type, includeInactive, found);
            }
            return found.ToArray();
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> found)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c))
                {
                    found.Add(c);
                }
            }
            foreach (Transform child in _transform._children)
            {
                if (includeInactive || child._gameObject._activeSelf)
                {
                    child._gameObject.CollectInChildren(type, includeInactive, found);
                }
            }
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !ActiveChain)
            {
                return null;
            }
            for (Transform t = _transform; t != null; t = t._parent)
            {
                Component c = t._gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }
        #endregion

        #region Messages
        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        // Calls the method by name on every MonoBehaviour of this object, enabled or not.
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            int receivers = 0;
            foreach (Component c in _components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                MethodInfo m = mb != null && !mb._destroyed ? EngineHost.FindMethod(mb.GetType(), methodName, -1) : null;
                if (m != null)
                {
                    receivers++;
                    EngineHost.Call(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
            if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
        #endregion

        #region Find
        // An active object by name, or by a path of names from a root ("Root/Child").
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in EngineHost.LiveObjects())
            {
                if (go._name != path[0] || (name.Contains("/") && go._transform._parent != null))
                {
                    continue;
                }
                if (path.Length == 1)
                {
                    return go;
                }
                Transform found = go._transform.Find(path[1]);
                if (found != null && found._gameObject.activeInHierarchy)
                {
                    return found._gameObject;
                }
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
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
        public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
        public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
        public Component[] GetComponents(Type type) { return _gameObject.GetComponents(type); }
        public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
        public Component GetComponentInChildren(Type t, bool includeInactive = false) { return _gameObject.GetComponentInChildren(t, includeInactive); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) { return _gameObject.GetComponentsInChildren(t, includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
        public Component GetComponentInParent(Type t, bool includeInactive = false) { return _gameObject.GetComponentInParent(t, includeInactive); }
        public T GetComponentInParent<T>(bool includeInactive = false) { return _gameObject.GetComponentInParent<T>(includeInactive); }
        public void SendMessage(string methodName) { _gameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _gameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _gameObject.SendMessage(methodName, value, options); }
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
