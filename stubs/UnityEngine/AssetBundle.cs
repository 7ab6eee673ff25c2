// Stand-in for the Unity engine's AssetBundle: a bundle file loads as a placeholder whose assets
// are made like Resources' placeholders (prefabs carrying the game's MonoBehaviour of the asset's
// name, empty art); it holds no text or data assets, so the code's fall-back to Resources serves
// those.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> s_Loaded = new List<AssetBundle>();
        private readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();

        private AssetBundle()
        {
        }

        private static AssetBundle Make(string name)
        {
            AssetBundle bundle = new AssetBundle();
            bundle.name = name;
            s_Loaded.Add(bundle);
            return bundle;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            return Make(Path.GetFileNameWithoutExtension(path));
        }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null || binary.Length == 0) return null;
            return Make("memory");
        }

        public bool Contains(string name)
        {
            return Assets.FindType(Path.GetFileName(name), typeof(MonoBehaviour)) != null;
        }

        public Object LoadAsset(string name)
        {
            return LoadAsset(name, typeof(Object));
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            return LoadAsset(name, typeof(T)) as T;
        }

        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed || string.IsNullOrEmpty(name)) return null;
            if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            string key = type.FullName + ":" + name.ToLowerInvariant();
            Object asset;
            if (m_Assets.TryGetValue(key, out asset) && asset != null) return asset;
            asset = Assets.Placeholder(name, type);
            if (asset != null) m_Assets[key] = asset;
            return asset;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            // unloadAllLoadedObjects is ignored here; in Unity, true also destroys the assets
            // loaded from the bundle.
            m_Assets.Clear();
            s_Loaded.Remove(this);
            m_Destroyed = true;
        }

        internal static void Reset()
        {
            s_Loaded.Clear();
        }
    }
}
