// Stand-in for the Unity engine's Resources and TextAsset: text assets are the files under
// <output>/Resources, ScriptableObjects are filled from <path>.json there, prefabs are blank
// GameObjects carrying the game's MonoBehaviour named like the asset, art is plain empty objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] m_Bytes;

        public TextAsset() : this(new byte[0])
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
        {
        }

        internal TextAsset(byte[] bytes)
        {
            m_Bytes = bytes;
        }

        public byte[] bytes
        {
            get { return m_Bytes; }
        }

        public string text
        {
            get
            {
                using (StreamReader reader = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        public override string ToString()
        {
            return text;
        }
    }

    public static class Resources
    {
        private static readonly string[] s_Extensions = { "", ".txt", ".xml", ".json", ".csv", ".bytes", ".html", ".htm", ".yaml", ".fnt" };
        private static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            string key = type.FullName + ":" + path.ToLowerInvariant();
            Object cached;
            if (s_Cache.TryGetValue(key, out cached) && cached != null) return cached;
            Object asset = LoadUncached(path, type);
            if (asset != null) s_Cache[key] = asset;
            return asset;
        }

        private static Object LoadUncached(string path, Type type)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(Object))
            {
                Type soType = Assets.FindType(name, typeof(ScriptableObject));
                if (soType != null && FindFile(path + ".json") != null) return LoadScriptableObject(path, soType);
                string file = FindFile(path);
                if (file != null) return new TextAsset(File.ReadAllBytes(file)) { name = name };
                // A path with no file falls through to a blank GameObject here, so this overload
                // never gives null for a missing asset, unlike Unity, which returns null when
                // nothing is at the path.
                return Assets.Prefab(path);
            }
            if (type == typeof(TextAsset))
            {
                string file = FindFile(path);
                return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = name };
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                return LoadScriptableObject(path, type);
            }
            // Other asset types get a fresh empty object of that type here, where Unity returns
            // null when no asset is at the path.
            return Assets.Placeholder(path, type);
        }

        private static Object LoadScriptableObject(string path, Type type)
        {
            string file = FindFile(path + ".json");
            if (file == null || type.IsAbstract) return null;
            ScriptableObject so = ScriptableObject.CreateInstance(type);
            so.name = Path.GetFileName(path);
            JsonUtility.FromJsonOverwrite(File.ReadAllText(file), so);
            return so;
        }

        /// <summary>The file of a resource path: the path itself or with a text/data extension, the
        /// exact case first, then any case (Unity's resource names ignore case).</summary>
        internal static string FindFile(string path)
        {
            string root = Root;
            foreach (string ext in s_Extensions)
            {
                string full = Path.Combine(root, path + ext);
                if (File.Exists(full)) return full;
            }
            string[] parts = path.Replace('\\', '/').Split('/');
            string current = root;
            for (int i = 0; i < parts.Length - 1; i++)
            {
                if (!Directory.Exists(current)) return null;
                string next = null;
                foreach (string d in Directory.GetDirectories(current))
                {
                    if (string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase))
                    {
                        next = d;
                        break;
                    }
                }
                if (next == null) return null;
                current = next;
            }
            if (!Directory.Exists(current)) return null;
            string last = parts[parts.Length - 1];
            foreach (string ext in s_Extensions)
            {
                foreach (string f in Directory.GetFiles(current))
                {
                    if (string.Equals(Path.GetFileName(f), last + ext, StringComparison.OrdinalIgnoreCase)) return f;
                }
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            // The asset is loaded at once and the request is already done when returned, unlike
            // Unity, which loads over later frames.
            request.m_Asset = Load(path, type);
            request.SetDone();
            return request;
        }

        /// <summary>
        /// Nothing is freed in this stub, and the cache still holds the asset, unlike Unity, which
        /// unloads it from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.SetDone();
            return op;
        }

        internal static void Reset()
        {
            s_Cache.Clear();
        }
    }

    /// <summary>Placeholders of assets that are not here: prefabs and art.</summary>
    internal static class Assets
    {
        private static Dictionary<string, Type> s_Types;
        private static int s_TypesAssemblies;

        /// <summary>A class of that name (any case) deriving from baseType among the loaded assemblies.</summary>
        internal static Type FindType(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            List<System.Reflection.Assembly> assemblies = Engine.GameAssemblies();
            if (s_Types == null || s_TypesAssemblies != assemblies.Count)
            {
                s_Types = new Dictionary<string, Type>();
                s_TypesAssemblies = assemblies.Count;
                foreach (System.Reflection.Assembly a in assemblies)
                {
                    foreach (Type t in Engine.TypesOf(a))
                    {
                        if (t.IsAbstract || t.IsGenericTypeDefinition || !typeof(Object).IsAssignableFrom(t)) continue;
                        if (!s_Types.ContainsKey(t.Name)) s_Types[t.Name] = t;
                        string lower = "~" + t.Name.ToLowerInvariant();
                        if (!s_Types.ContainsKey(lower)) s_Types[lower] = t;
                    }
                }
            }
            Type found;
            if (s_Types.TryGetValue(name, out found) && baseType.IsAssignableFrom(found)) return found;
            if (s_Types.TryGetValue("~" + name.ToLowerInvariant(), out found) && baseType.IsAssignableFrom(found)) return found;
            return null;
        }

        /// <summary>A blank prefab: a GameObject outside the scenes carrying the components registered
        /// for its name or its folder (Engine.RegisterPrefab), else the game's MonoBehaviour whose class
        /// name is the last segment of the path, if there is one.</summary>
        internal static GameObject Prefab(string path)
        {
            string name = Path.GetFileName(path);
            GameObject go = new GameObject(name, true);
            string[] typeNames;
            List<Type> types = new List<Type>();
            string folder = path.Substring(0, path.Length - name.Length);
            if (Engine.s_Prefabs.TryGetValue(name, out typeNames) || folder.Length > 0 && Engine.s_Prefabs.TryGetValue(folder, out typeNames))
            {
                foreach (string typeName in typeNames)
                {
                    Type rt = Engine.FindType(typeName);
                    if (rt != null) types.Add(rt);
                    else Debug.LogWarning("Prefab component type not found: " + typeName);
                }
            }
            else
            {
                Type t = FindType(name, typeof(MonoBehaviour));
                if (t != null) types.Add(t);
            }
            bool added = false;
            foreach (Type t in types)
            {
                if (Engine.AddComponent(go, t) != null) added = true;
            }
            if (added)
            {
                Cloner.FillInspectorFields(go);
                Engine.PrefabMade(go);
            }
            return go;
        }

        /// <summary>An asset of the given type: a prefab, a component of a prefab, or an empty object.</summary>
        internal static Object Placeholder(string path, Type type)
        {
            if (type == typeof(GameObject) || type == typeof(Object)) return Prefab(path);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = Prefab(path);
                Component c = go.GetComponent(type);
                if (c == null && !type.IsAbstract)
                {
                    c = Engine.AddComponent(go, type);
                    Cloner.FillInspectorFields(go);
                    if (c != null) Engine.PrefabComponentMade(c);
                }
                return c;
            }
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            Object o = (Object)Activator.CreateInstance(type, true);
            o.name = Path.GetFileName(path);
            return o;
        }
    }
}
