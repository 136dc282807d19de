// Stand-in for UnityEngine.Object: names, ids, destruction (a destroyed object compares equal to null),
// Instantiate (copies a GameObject, its children and its components' serialized fields) and the Find calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        private int m_instanceId = ++s_nextId;
        private string m_name = string.Empty;
        internal bool m_destroyed;

        public virtual string name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return m_instanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // ---- destruction ----

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!IsNull(obj))
            {
                Engine.QueueDestroy(obj, Time.time + t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        /// <summary>
        /// allowDestroyingAssets is ignored here and the object is destroyed at once, whereas Unity
        /// refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (!IsNull(obj))
            {
                Engine.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                go.transform.root.gameObject.m_keepOnLoad = true;
            }
        }

        // ---- instantiate ----

        public static Object Instantiate(Object original)
        {
            // A null original ends in a NullReferenceException from MemberwiseClone below, whereas
            // Unity throws an ArgumentException saying the object to instantiate is null.
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                // MemberwiseClone is a shallow copy, so reference fields stay shared. A copied
                // Material keeps the same texture and colour tables as its original, and setting a
                // property on one changes both, unlike Unity, whose copy is independent.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_instanceId = ++s_nextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject source = go != null ? go : component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = CloneHierarchy(source, null, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopySerializedFields(pair.Key, pair.Value, map);
                }
            }
            clone.transform.localPosition = source.transform.position;
            clone.transform.localRotation = source.transform.rotation;
            Engine.Register(clone);
            return go != null ? (Object)clone : map[component];
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Instantiate(original);
            GameObject go = copy as GameObject;
            Transform t = go != null ? go.transform : (copy is Component ? ((Component)copy).transform : null);
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        private static GameObject CloneHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.m_activeSelf = source.activeSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            map[source] = clone;
            map[source.transform] = clone.transform;
            clone.transform.m_parent = parent;
            if (parent != null)
            {
                parent.m_children.Add(clone.transform);
            }
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.localRotation = source.transform.localRotation;
            clone.transform.localScale = source.transform.localScale;
            foreach (Component c in source.m_components)
            {
                if (c is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_gameObject = clone;
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).m_enabled = b.m_enabled;
                }
                clone.m_components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                CloneHierarchy(child.gameObject, clone.transform, map);
            }
            return clone;
        }

        private static void CopySerializedFields(object source, object target, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != null && type != typeof(Object); type = type.BaseType)
            {
                bool engine = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // The engine's own components keep their public settings (a copy's mesh is its own, as MeshFilter.mesh is).
                    bool serialized = engine ? field.IsPublic && field.FieldType != typeof(Mesh) : (field.IsPublic && !field.IsNotSerialized) || field.IsDefined(typeof(SerializeField), true);
                    if (serialized && !field.IsInitOnly)
                    {
                        field.SetValue(target, CopyValue(field.GetValue(source), map));
                    }
                }
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map), i);
                }
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    copy.Add(CopyValue(item, map));
                }
                return copy;
            }
            // A [Serializable] class of the game's is copied as Unity copies it, its object references mapped.
            Type valueType = value != null ? value.GetType() : null;
            if (valueType != null && valueType.IsClass && valueType.IsSerializable && valueType.Assembly != typeof(object).Assembly && !(value is Delegate))
            {
                object copy = valueType.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(valueType) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(valueType);
                CopySerializedFields(value, copy, map);
                return copy;
            }
            return value;
        }

        // ---- find ----

        public static Object FindObjectOfType(Type type)
        {
            Object[] found = FindObjectsOfType(type);
            return found.Length > 0 ? found[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    found.Add(go);
                }
                foreach (Component c in go.m_components)
                {
                    if (type.IsInstanceOfType(c))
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
    }
}
