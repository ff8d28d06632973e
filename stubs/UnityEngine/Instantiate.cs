// Stand-in for the Unity engine: Object.Instantiate, a deep copy of a hierarchy as Unity's serializer makes it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Object
    {
        private const BindingFlags DeclaredFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Assembly _engineAssembly = typeof(Object).Assembly;

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Clone(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Clone(original, true, position, rotation);
        }

        // A GameObject, or a component with its GameObject, cloned whole at the original's or the given pose.
        private static Object Clone(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            GameObject source = original as GameObject ?? (original as Component)?._gameObject;
            // A source that is neither a GameObject nor a component, such as a ScriptableObject,
            // throws here in this stub, whereas Unity clones such an object on its own.
            if (IsNull(source))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

            // Built inactive so that no callback runs before every field is in place.
            GameObject clone = CloneTree(source, map);
            clone._activeSelf = false;
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            clone._name = source._name + "(Clone)";
            clone._transform.position = setPose ? position : source._transform.position;
            clone._transform.rotation = setPose ? rotation : source._transform.rotation;
            clone._activeSelf = source._activeSelf;
            EngineHost.Refresh(clone);
            return (Object)map[original];
        }

        // New objects and components for the tree; fields are copied afterwards, once every part has its copy.
        private static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            bool rect = source._transform is RectTransform;
            GameObject copy = new GameObject(source._name, rect ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy._activeSelf = source._activeSelf;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.hideFlags = source.hideFlags;
            map[source] = copy;
            Transform from = source._transform;
            Transform to = copy._transform;
            map[from] = to;
            to._localPosition = from._localPosition;
            to._localRotation = from._localRotation;
            to._localScale = from._localScale;
            foreach (Component c in source._components)
            {
                if (c is Transform || c._destroyed)
                {
                    continue;
                }
                Component n = (Component)NewInstance(c.GetType());
                n._gameObject = copy;
                copy._components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in from._children)
            {
                Transform childCopy = CloneTree(child._gameObject, map)._transform;
                childCopy._parent = to;
                to._children.Add(childCopy);
            }
            return copy;
        }

        private static object NewInstance(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : RuntimeHelpers.GetUninitializedObject(type);
        }

        // Engine types keep all their fields but [NonSerialized] ones; script types only what Unity serializes.
        private static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            if (source is Behaviour)
            {
                ((Behaviour)target)._enabled = ((Behaviour)source)._enabled;
            }
            for (Type t = source.GetType(); t != null && !IsCoreType(t); t = t.BaseType)
            {
                bool engine = t.Assembly == _engineAssembly;
                foreach (FieldInfo f in t.GetFields(DeclaredFields))
                {
                    if (engine ? !f.IsDefined(typeof(NonSerializedAttribute), false) : IsSerialized(f))
                    {
                        f.SetValue(target, CopyValue(f.GetValue(source), map));
                    }
                }
            }
        }

        private static bool IsCoreType(Type t)
        {
            return t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(ValueType);
        }

        private static bool IsSerialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                && IsSerializableType(f.FieldType);
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableType(t.GetGenericArguments()[0]);
            }
            if (t.Assembly == _engineAssembly)
            {
                return t.IsValueType || IsMarkedSerializable(t);
            }
            return IsMarkedSerializable(t) && !t.IsAbstract && t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static bool IsMarkedSerializable(Type t)
        {
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        // References into the copied tree point at the copy; arrays, lists and serializable classes are copied deep.
        private static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
            {
                // A null field stays null in this stub, whereas Unity's serializer fills a null
                // field of a plain serializable class type with a new empty instance.
                return null;
            }
            Type t = value.GetType();
            object done;
            if (value is Object)
            {
                return map.TryGetValue(value, out done) ? done : value;
            }
            if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate)
            {
                return value;
            }
            if (t.IsValueType)
            {
                if (t.Assembly == _engineAssembly)
                {
                    return value;
                }
                // The boxed value is already a copy; only its fields need a deep copy.
                CopyFields(value, value, map);
                return value;
            }
            if (map.TryGetValue(value, out done))
            {
                return done;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                map[value] = copy;
                if (array.Rank == 1)
                {
                    for (int i = 0; i < array.Length; i++)
                    {
                        copy.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(t, list.Count);
                map[value] = copy;
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            if (IsMarkedSerializable(t) && t.Assembly != typeof(object).Assembly)
            {
                object copy = NewInstance(t);
                // The copy is recorded before its fields are filled, so one class instance reached
                // through two fields maps to a single shared copy in this stub, whereas Unity's
                // serializer gives each field its own copy unless the field is marked
                // [SerializeReference].
                map[value] = copy;
                CopyFields(value, copy, map);
                return copy;
            }
            return value;
        }
    }
}
