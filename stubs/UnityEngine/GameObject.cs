// Stand-in for the Unity engine (UnityEngine.GameObject): a scene node with components, active state, tag and Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NotCopied] internal bool m_ActiveSelf = true;
        [NotCopied] internal List<Component> m_Components = new List<Component>();

        /// <summary>
        /// Any string is accepted as a tag here; Unity throws when the tag is not defined in its
        /// tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name) : this(name, true)
        {
        }

        // inScene false: an asset (a loaded view) or a copy still being built.
        internal GameObject(string name, bool inScene)
        {
            m_Name = name;
            Transform t = new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (inScene)
            {
                EngineHost.s_Roots.Add(this);
            }
        }

        public GameObject gameObject { get { return this; } }

        public Transform transform { get { return (Transform)m_Components[0]; } }

        public bool activeSelf { get { return m_ActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return m_ActiveSelf && (transform.m_Parent == null || transform.m_Parent.gameObject.activeInHierarchy); }
        }

        internal bool inScene
        {
            get
            {
                Transform t = transform;
                while (t.m_Parent != null)
                {
                    t = t.m_Parent;
                }
                return EngineHost.s_Roots.Contains(t.gameObject);
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
            {
                return;
            }
            m_ActiveSelf = value;
            if (value)
            {
                EngineHost.Awaken(this);
            }
            else
            {
                EngineHost.StopInactiveCoroutines();
            }
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal Component GetComponent(Type type)
        {
            return m_Components.Find(c => type.IsInstanceOfType(c));
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            Component c = AddComponentNoAwake(typeof(T));
            EngineHost.Awaken(this);
            return (T)c;
        }

        internal Component AddComponentNoAwake(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                return ReplaceTransform((Transform)Activator.CreateInstance(type, true));
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            return c;
        }

        // AddComponent<RectTransform>(): the new transform takes the old one's place, parent, children and values.
        internal Transform ReplaceTransform(Transform t)
        {
            Transform old = transform;
            t.m_GameObject = this;
            t.m_Parent = old.m_Parent;
            t.m_Children = old.m_Children;
            foreach (Transform child in t.m_Children)
            {
                child.m_Parent = t;
            }
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = t;
            }
            t.localPosition = old.localPosition;
            t.m_LocalScale = old.m_LocalScale;
            t.m_LocalEulerAngles = old.m_LocalEulerAngles;
            m_Components[0] = t;
            old.m_Destroyed = true;
            return t;
        }

        public void SendMessage(string methodName)
        {
            EngineHost.Deliver(this, methodName, null);
        }

        public static GameObject Find(string name)
        {
            return EngineHost.FindPath(name, false);
        }

        /// <summary>
        /// A tag that no object has gives an empty array here, even when the tag is not defined at
        /// all, whereas Unity throws for an undefined tag.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineHost.SceneObjects(false).FindAll(go => go.tag == tag).ToArray();
        }
    }
}
