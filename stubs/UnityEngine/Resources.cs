// Stand-in for the Unity engine (UnityEngine.Resources): files under EngineHost.ResourcesRoot and the *.prefab.json view loader.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();
        private static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
        private static readonly string[] s_Namespaces = { "", "UnityEngine.", "UnityEngine.UI." };
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public static Object Load(string path)
        {
            return Load(path, false);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T) == typeof(Sprite)) as T;
        }

        private static Object Load(string path, bool sprite)
        {
            string key = (sprite ? "sprite:" : "") + path;
            if (s_Cache.TryGetValue(key, out Object cached))
            {
                return cached;
            }
            string file = Path.Combine(EngineHost.ResourcesRoot, path);
            string leaf = path.Substring(path.LastIndexOf('/') + 1);
            Object result = null;
            if (sprite)
            {
                // Any path yields a new blank 100x100 sprite, even when no file exists; Unity
                // returns null when nothing is found at the path.
                result = Sprite.Create(new Texture2D(), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100, 0,
                    SpriteMeshType.FullRect, new Vector4(0, 0, 0, 0));
            }
            else if (File.Exists(file + ".prefab.json"))
            {
                // A prefab here is a .prefab.json file built by reflection, not a prefab asset
                // serialized by Unity.
                return LoadView(file + ".prefab.json", leaf, path);
            }
            else if (File.Exists(file + ".json") || File.Exists(file + ".txt"))
            {
                result = new TextAsset(File.ReadAllText(File.Exists(file + ".json") ? file + ".json" : file + ".txt"));
            }
            else if (path.StartsWith("Music/"))
            {
                // Any path under Music/ gives an empty clip with no file behind it; Unity returns
                // null for a missing asset.
                result = new AudioClip();
            }
            if (result != null)
            {
                result.name = leaf;
                s_Cache[key] = result;
            }
            return result;
        }

        // ---- views: one JSON object per GameObject (see the engine contract) ----

        private static GameObject LoadView(string file, string leaf, string path)
        {
            JsonDocumentOptions options = new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true };
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), options))
            {
                List<(Component, JsonElement)> members = new List<(Component, JsonElement)>();
                GameObject root = Build(doc.RootElement, null, leaf, members);
                s_Cache[path] = root;
                foreach ((Component c, JsonElement e) in members)
                {
                    foreach (JsonProperty p in e.EnumerateObject())
                    {
                        if (p.Name != "type")
                        {
                            SetMember(c, p.Name, p.Value, root);
                        }
                    }
                }
                return root;
            }
        }

        private static GameObject Build(JsonElement e, Transform parent, string defaultName, List<(Component, JsonElement)> members)
        {
            GameObject go = new GameObject(e.TryGetProperty("name", out JsonElement n) ? n.GetString() : defaultName, false);
            RectTransform rt = (RectTransform)go.ReplaceTransform(new RectTransform());
            if (parent != null)
            {
                rt.Attach(parent, -1);
            }
            if (e.TryGetProperty("tag", out JsonElement tag))
            {
                go.tag = tag.GetString();
            }
            if (e.TryGetProperty("active", out JsonElement active))
            {
                go.m_ActiveSelf = active.GetBoolean();
            }
            if (e.TryGetProperty("rect", out JsonElement rect))
            {
                foreach (JsonProperty p in rect.EnumerateObject())
                {
                    SetMember(rt, p.Name, p.Value, null);
                }
            }
            if (e.TryGetProperty("components", out JsonElement components))
            {
                foreach (JsonElement c in components.EnumerateArray())
                {
                    Type type = ResolveType(c.GetProperty("type").GetString());
                    members.Add((typeof(Transform).IsAssignableFrom(type) ? rt : go.AddComponentNoAwake(type), c));
                }
            }
            if (e.TryGetProperty("children", out JsonElement children))
            {
                foreach (JsonElement child in children.EnumerateArray())
                {
                    Build(child, rt, "GameObject", members);
                }
            }
            return go;
        }

        // Game classes (assembly "Game", global namespace or e.g. "VG.Path") or engine types by short name.
        private static Type ResolveType(string name)
        {
            if (s_Types.TryGetValue(name, out Type found))
            {
                return found;
            }
            foreach (string ns in s_Namespaces)
            {
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = asm.GetType(ns + name);
                    if (found == null && t != null && typeof(Component).IsAssignableFrom(t))
                    {
                        found = t;
                    }
                }
            }
            return s_Types[name] = found ?? throw new InvalidDataException("View component type not found: " + name);
        }

        // A field or settable property of that name, public or not, on the type or its bases.
        private static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, Members);
                if (f != null)
                {
                    f.SetValue(target, Convert(value, f.FieldType, root));
                    return;
                }
                PropertyInfo p = t.GetProperty(name, Members);
                if (p != null && p.CanWrite)
                {
                    p.SetValue(target, Convert(value, p.PropertyType, root));
                    return;
                }
            }
            throw new InvalidDataException(target.GetType().Name + " has no member " + name);
        }

        private static object Convert(JsonElement v, Type t, GameObject root)
        {
            if (t == typeof(string))
            {
                return v.GetString();
            }
            if (t == typeof(bool))
            {
                return v.GetBoolean();
            }
            if (t.IsPrimitive)
            {
                return System.Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                return Reference(v.GetString(), t, root);
            }
            if (t == typeof(Vector2))
            {
                return new Vector2(v[0].GetSingle(), v[1].GetSingle());
            }
            if (t.IsArray)
            {
                Array array = Array.CreateInstance(t.GetElementType(), v.GetArrayLength());
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(Convert(v[i], t.GetElementType(), root), i);
                }
                return array;
            }
            if (typeof(IDictionary).IsAssignableFrom(t))
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(t);
                foreach (JsonProperty p in v.EnumerateObject())
                {
                    d[p.Name] = Convert(p.Value, t.GetGenericArguments()[1], root);
                }
                return d;
            }
            throw new InvalidDataException("Cannot convert " + v.GetRawText() + " to " + t.Name);
        }

        // "#a/b" in this view, "@Path" in Resources, "~/A/B" in the scene (inactive objects included).
        private static Object Reference(string s, Type t, GameObject root)
        {
            GameObject go = null;
            Object asset = null;
            if (s.StartsWith("#"))
            {
                go = s.Length == 1 ? root : root.transform.Find(s.Substring(1))?.gameObject;
            }
            else if (s.StartsWith("@"))
            {
                asset = Load(s.Substring(1), t == typeof(Sprite));
                go = asset as GameObject;
            }
            else if (s.StartsWith("~"))
            {
                go = EngineHost.FindPath(s.Substring(1), true);
                if (go == null)
                {
                    return null;
                }
            }
            if (go == null && asset == null)
            {
                throw new InvalidDataException("Unresolved view reference: " + s);
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                return go.GetComponent(t);
            }
            return t == typeof(GameObject) ? go : asset;
        }
    }
}
