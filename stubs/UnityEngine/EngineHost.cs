// Stand-in for the Unity engine: the host API (frame loop, timers, messages, native bridge) used by the Player and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        private sealed class Timer
        {
            public double m_Due;
            public long m_Frame;
            public Action m_Action;
            public Object m_Owner;
            public string m_Name;
        }

        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<Object> s_PendingDestroys = new List<Object>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> s_KeysUp = new HashSet<KeyCode>();
        private static readonly List<Timer> s_Timers = new List<Timer>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static double s_Time;
        private static long s_Frame;
        private static string s_ResourcesRoot;
        private static string s_PlayerPrefsFile;

        /// <summary>
        /// Every frame advances time by exactly this amount, whereas Unity's deltaTime follows
        /// measured real time.
        /// </summary>
        public const float FrameTime = 1f / 30;
        public static Func<string, string, object[], object> AndroidBridge;
        public static Action<string> OpenURLHandler;
        public static bool QuitRequested;

        public static string ResourcesRoot
        {
            get { return s_ResourcesRoot ?? (s_ResourcesRoot = FindResourcesRoot()); }
            set { s_ResourcesRoot = value; }
        }

        public static string PlayerPrefsFile
        {
            get
            {
                return s_PlayerPrefsFile ?? (s_PlayerPrefsFile = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
                    ?? Path.Combine(Directory.GetCurrentDirectory(), "PlayerPrefs.save.json"));
            }
            set
            {
                s_PlayerPrefsFile = value;
                ReloadPlayerPrefs();
            }
        }

        public static void ReloadPlayerPrefs()
        {
            PlayerPrefs.s_Data = null;
        }

        private static string FindResourcesRoot()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    string path = Path.Combine(dir.FullName, "Assets", "Resources");
                    if (Directory.Exists(path))
                    {
                        return path;
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "Assets", "Resources");
        }

        // Forgets the whole scene (no OnDestroy) and all engine state except PlayerPrefs.
        public static void Reset()
        {
            foreach (GameObject root in s_Roots)
            {
                foreach (GameObject go in Objects(root, true))
                {
                    go.m_Destroyed = true;
                    go.m_Components.ForEach(c => c.m_Destroyed = true);
                }
            }
            s_Roots.Clear();
            s_PendingDestroys.Clear();
            s_Coroutines.Clear();
            s_Timers.Clear();
            s_KeysUp.Clear();
            s_Time = 0;
            s_Frame = 0;
            Time.s_DeltaTime = 0;
            QuitRequested = false;
            Resources.s_Cache.Clear();
        }

        public static void Frame()
        {
            s_Frame++;
            Time.s_DeltaTime = FrameTime;
            s_Time += FrameTime;
            List<MonoBehaviour> behaviours = Behaviours(SceneObjects(false));
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Started && mb.enabled && IsLive(mb))
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.m_Started && mb.enabled && IsLive(mb))
                {
                    Call(mb, "Update");
                }
            }
            RunTimers();
            while (s_PendingDestroys.Count > 0)
            {
                Object[] list = s_PendingDestroys.ToArray();
                s_PendingDestroys.Clear();
                Array.ForEach(list, DestroyNow);
            }
            s_KeysUp.Clear();
        }

        public static void Wait(float seconds)
        {
            double end = s_Time + seconds - 1e-6;
            while (s_Time < end)
            {
                Frame();
            }
        }

        public static void Schedule(float delay, Action action, Object owner, string name = null)
        {
            s_Timers.Add(new Timer { m_Due = s_Time + delay, m_Frame = s_Frame, m_Action = action, m_Owner = owner, m_Name = name });
        }

        public static void Cancel(Object owner, string name)
        {
            s_Timers.RemoveAll(t => ReferenceEquals(t.m_Owner, owner) && t.m_Name == name);
        }

        public static void KeyUp(KeyCode key)
        {
            s_KeysUp.Add(key);
        }

        // What the native side's UnitySendMessage does.
        public static bool SendMessage(string objectName, string method, string argument)
        {
            GameObject go = GameObject.Find(objectName);
            return go != null && Deliver(go, method, argument);
        }

        // ---- internals used by the other engine classes ----

        private static bool IsLive(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.gameObject.activeInHierarchy;
        }

        // Due timers scheduled in an earlier frame, earliest first; ones added meanwhile wait for the next frame.
        private static void RunTimers()
        {
            while (true)
            {
                Timer next = null;
                foreach (Timer t in s_Timers)
                {
                    if (t.m_Frame < s_Frame && t.m_Due <= s_Time + 1e-6 && (next == null || t.m_Due < next.m_Due))
                    {
                        next = t;
                    }
                }
                if (next == null)
                {
                    return;
                }
                s_Timers.Remove(next);
                if (next.m_Owner is null || !next.m_Owner.m_Destroyed)
                {
                    next.m_Action();
                }
            }
        }

        internal static void Step(Coroutine co)
        {
            if (co.m_Stopped || !IsLive(co.m_Owner) || !co.m_Routine.MoveNext())
            {
                s_Coroutines.Remove(co);
                return;
            }
            // Only WaitForSeconds delays the routine; any other yielded value, including a
            // Coroutine, resumes it through the next frame's timers, whereas Unity waits for a
            // yielded coroutine to finish.
            float delay = co.m_Routine.Current is WaitForSeconds w ? w.m_Seconds : 0;
            Schedule(delay, () => Step(co), co.m_Owner);
        }

        internal static void StopInactiveCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!IsLive(co.m_Owner))
                {
                    co.m_Stopped = true;
                    s_Coroutines.Remove(co);
                }
            }
        }

        // Awake, once, for the behaviours of go's active subtree when it is in the scene.
        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy || !go.inScene)
            {
                return;
            }
            foreach (MonoBehaviour mb in Behaviours(Objects(go, false)))
            {
                if (!mb.m_Awoken && IsLive(mb))
                {
                    mb.m_Awoken = true;
                    Call(mb, "Awake");
                }
            }
        }

        // Scene objects depth-first in root and child order; inactive subtrees skipped unless asked for.
        internal static List<GameObject> SceneObjects(bool inactive)
        {
            List<GameObject> list = new List<GameObject>();
            s_Roots.ForEach(root => AddObjects(root.transform, list, inactive));
            return list;
        }

        private static List<GameObject> Objects(GameObject go, bool inactive)
        {
            List<GameObject> list = new List<GameObject>();
            AddObjects(go.transform, list, inactive);
            return list;
        }

        private static void AddObjects(Transform t, List<GameObject> list, bool inactive)
        {
            if (inactive || t.gameObject.m_ActiveSelf)
            {
                list.Add(t.gameObject);
                t.m_Children.ForEach(c => AddObjects(c, list, inactive));
            }
        }

        private static List<MonoBehaviour> Behaviours(List<GameObject> objects)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            objects.ForEach(go => go.m_Components.ForEach(c => { if (c is MonoBehaviour mb) list.Add(mb); }));
            return list;
        }

        // "/A/B": anchored at a scene root; "A" or "A/B": the first object whose name (and parents) match.
        internal static GameObject FindPath(string path, bool inactive)
        {
            bool rooted = path.StartsWith("/");
            string[] parts = path.Trim('/').Split('/');
            foreach (GameObject go in SceneObjects(inactive))
            {
                Transform t = go.transform;
                int i = parts.Length - 1;
                while (i >= 0 && t != null && t.gameObject.m_Name == parts[i])
                {
                    t = t.m_Parent;
                    i--;
                }
                if (i < 0 && (!rooted || t == null))
                {
                    return go;
                }
            }
            return null;
        }

        internal static void DestroyNow(Object obj)
        {
            // A Transform is skipped silently, whereas Unity logs an error when asked to destroy
            // one.
            if (obj is null || obj.m_Destroyed || obj.m_Dying || obj is Transform)
            {
                return;
            }
            obj.m_Dying = true;
            if (obj is GameObject go)
            {
                List<GameObject> all = Objects(go, true);
                all.ForEach(g => g.m_Dying = true);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.m_Components.ToArray())
                    {
                        // Only OnDestroy is sent here; Unity sends OnDisable to enabled behaviours
                        // before it.
                        if (c is MonoBehaviour mb && mb.m_Awoken)
                        {
                            Call(mb, "OnDestroy");
                        }
                    }
                }
                go.transform.Detach();
                foreach (GameObject g in all)
                {
                    g.m_Destroyed = true;
                    g.m_Components.ForEach(c => c.m_Destroyed = true);
                }
            }
            else if (obj is Component comp)
            {
                // As with objects, no OnDisable is sent before OnDestroy, unlike Unity.
                if (comp is MonoBehaviour mb && mb.m_Awoken)
                {
                    Call(mb, "OnDestroy");
                }
                comp.gameObject.m_Components.Remove(comp);
            }
            obj.m_Destroyed = true;
            StopInactiveCoroutines();
        }

        // ---- messages by name (private and base-class methods too) ----

        private static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (!s_Methods.TryGetValue((type, name, argc), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == name && m.GetParameters().Length == argc && !m.IsGenericMethodDefinition)
                        {
                            found = m;
                            break;
                        }
                    }
                }
                s_Methods[(type, name, argc)] = found;
            }
            return found;
        }

        internal static bool Call(MonoBehaviour mb, string method)
        {
            MethodInfo m = FindMethod(mb.GetType(), method, 0);
            // Exceptions escape to the caller, so one failing Start or Update stops the rest of
            // Frame; Unity logs such an exception and carries on with the other scripts.
            m?.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null);
            return m != null;
        }

        internal static bool Deliver(GameObject go, string method, object value)
        {
            bool found = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb))
                {
                    continue;
                }
                MethodInfo m = value != null ? FindMethod(c.GetType(), method, 1) : null;
                if (m != null)
                {
                    m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, new[] { value }, null);
                    found = true;
                }
                else
                {
                    found |= Call(mb, method);
                }
            }
            return found;
        }
    }
}
