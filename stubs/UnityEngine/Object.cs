// Stand-in for the Unity engine (UnityEngine.Object): names, fake null, Instantiate (deep copy), Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    // Marks engine fields that are scene structure, not state: Instantiate does not copy them.
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class NotCopiedAttribute : Attribute
    {
    }

    public class Object
    {
        [NotCopied] internal string m_Name = "";
        [NotCopied] internal bool m_Destroyed;
        [NotCopied] internal bool m_Dying;

        public string name
        {
            get { return this is Component c ? c.gameObject.m_Name : m_Name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.m_Name = value;
                }
                else
                {
                    m_Name = value;
                }
            }
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && m_Destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.m_Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation argument is ignored here; Unity applies it to the copy.
            return Clone(original, null, true, position);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Clone(original, parent, false, Vector3.zero);
        }

        public static void Destroy(Object obj)
        {
            if (!IsNull(obj))
            {
                EngineHost.s_PendingDestroys.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        /// <summary>
        /// Does nothing here; in Unity the object survives later scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        // ---- Instantiate: build the copy, then copy the serialized state with references re-pointed ----

        private static T Clone<T>(T original, Transform parent, bool place, Vector3 position) where T : Object
        {
            GameObject srcRoot = original is Component oc ? oc.gameObject : (GameObject)(Object)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(srcRoot, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
            }
            root.m_Name = srcRoot.m_Name + "(Clone)";
            if (parent != null)
            {
                root.transform.Attach(parent, -1);
            }
            else
            {
                EngineHost.s_Roots.Add(root);
            }
            if (place)
            {
                root.transform.localPosition = position;
            }
            EngineHost.Awaken(root);
            return (T)map[original];
        }

        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.m_Name, false);
            map[src] = go;
            go.tag = src.tag;
            go.m_ActiveSelf = src.m_ActiveSelf;
            foreach (Component c in src.m_Components)
            {
                Component copy;
                if (c is Transform)
                {
                    copy = c.GetType() == typeof(Transform) ? go.transform
                        : go.ReplaceTransform((Transform)Activator.CreateInstance(c.GetType(), true));
                }
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.m_GameObject = go;
                    go.m_Components.Add(copy);
                }
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children)
            {
                CloneTree(child.gameObject, map).transform.Attach(go.transform, -1);
            }
            return go;
        }

        private static readonly Assembly s_Engine = typeof(Object).Assembly;

        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // UnityEvent and delegate fields are never copied, so the clone keeps whatever
                    // its own field initializers made; Unity copies the listeners set up in the
                    // editor, though not those added at run time.
                    if (f.IsDefined(typeof(NotCopiedAttribute)) || f.IsDefined(typeof(NonSerializedAttribute)) || IsEventType(f.FieldType))
                    {
                        continue;
                    }
                    bool engine = t.Assembly == s_Engine;
                    if (!engine && (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))
                        || !IsSerializable(f.FieldType)))
                    {
                        continue;
                    }
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                }
            }
        }

        private static bool IsEventType(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t))
            {
                return true;
            }
            for (; t != null; t = t.BaseType)
            {
                if (t.Namespace == "UnityEngine.Events")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && IsSerializableElement(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return IsSerializableElement(t.GetGenericArguments()[0]);
            }
            return IsSerializableElement(t);
        }

        private static bool IsSerializableElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || t.Namespace == "System"
                || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            return t.Assembly == s_Engine ? t.IsValueType : t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null stays null in the copy; Unity's serializer would instead give a field of a
            // [Serializable] class a new default instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
            {
                return v;
            }
            if (v is Object)
            {
                return map.TryGetValue(v, out object mapped) ? mapped : v;
            }
            if (v is Array a)
            {
                Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (v is IDictionary d)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(v.GetType());
                foreach (DictionaryEntry e in d)
                {
                    copy[e.Key] = CopyValue(e.Value, map, depth + 1);
                }
                return copy;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object e in l)
                {
                    copy.Add(CopyValue(e, map, depth + 1));
                }
                return copy;
            }
            if (depth > 8 || v.GetType().Namespace == "System")
            {
                return v;
            }
            // Structs and serializable classes: a member-wise copy with their members copied in turn.
            object clone = v.GetType().IsValueType ? v
                : v.GetType().Assembly == s_Engine ? s_MemberwiseClone.Invoke(v, null) : Activator.CreateInstance(v.GetType(), true);
            if (!v.GetType().IsValueType || v.GetType().Assembly != s_Engine)
            {
                CopyFields(v, clone, map, depth + 1);
            }
            return clone;
        }

        private static readonly MethodInfo s_MemberwiseClone =
            typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
