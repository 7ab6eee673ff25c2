// Stand-in for the Unity engine's scene management: scenes registered with Engine.RegisterScene
// are loaded by name or build index; a single load destroys the objects that are not
// DontDestroyOnLoad, then makes the scene's root objects.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1,
    }

    public struct Scene
    {
        internal int m_Handle;
        private string m_Name;

        internal Scene(int handle, string name)
        {
            m_Handle = handle;
            m_Name = name;
        }

        internal int handle
        {
            get { return m_Handle; }
        }

        public string name
        {
            get { return m_Name; }
        }

        public bool isLoaded
        {
            // Any nonzero handle counts as loaded in this stub, even a scene dropped by a later
            // single load, unlike Unity, which gives false for an unloaded scene.
            get { return m_Handle != 0; }
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }

        public static bool operator ==(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle == rhs.m_Handle;
        }

        public static bool operator !=(Scene lhs, Scene rhs)
        {
            return lhs.m_Handle != rhs.m_Handle;
        }
    }

    public static class SceneManager
    {
        internal const int DontDestroyOnLoadHandle = -1;

        private static int s_NextHandle = 1;
        private static Scene s_Active = new Scene(1, "");
        private static readonly Dictionary<int, Scene> s_Loaded = new Dictionary<int, Scene> { { 1, new Scene(1, "") } };
        private static readonly List<KeyValuePair<object, LoadSceneMode>> s_Pending = new List<KeyValuePair<object, LoadSceneMode>>();
        private static readonly List<SceneLoad> s_AsyncLoads = new List<SceneLoad>();

        private sealed class SceneLoad
        {
            public AsyncOperation operation;
            public object scene;
            public LoadSceneMode mode;
            public int startFrame;
        }

        internal static int ActiveHandle
        {
            get { return s_Active.m_Handle; }
        }

        internal static Scene SceneOf(GameObject go)
        {
            int handle = go.transform.root.gameObject.m_SceneHandle;
            if (handle == DontDestroyOnLoadHandle) return new Scene(DontDestroyOnLoadHandle, "DontDestroyOnLoad");
            Scene s;
            return s_Loaded.TryGetValue(handle, out s) ? s : new Scene(handle, "");
        }

        public static Scene GetActiveScene()
        {
            return s_Active;
        }

        /// <summary>Loads in the next frame, as Unity does.</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            s_Pending.Add(new KeyValuePair<object, LoadSceneMode>(sceneName, mode));
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            s_Pending.Add(new KeyValuePair<object, LoadSceneMode>(sceneBuildIndex, mode));
        }

        /// <summary>Loaded a frame after the call.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return AddAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            return AddAsync(sceneBuildIndex, mode);
        }

        private static AsyncOperation AddAsync(object scene, LoadSceneMode mode)
        {
            SceneLoad load = new SceneLoad { operation = new AsyncOperation(), scene = scene, mode = mode, startFrame = Time.frameCount };
            s_AsyncLoads.Add(load);
            return load.operation;
        }

        /// <summary>Called by the frame loop at the start of each frame.</summary>
        internal static void Update()
        {
            while (s_Pending.Count > 0)
            {
                KeyValuePair<object, LoadSceneMode> p = s_Pending[0];
                s_Pending.RemoveAt(0);
                Load(p.Key, p.Value);
            }
            if (s_AsyncLoads.Count == 0) return;
            SceneLoad first = s_AsyncLoads[0];
            if (first.startFrame >= Time.frameCount) return;
            s_AsyncLoads.RemoveAt(0);
            Load(first.scene, first.mode);
            first.operation.SetDone();
        }

        private static void Load(object scene, LoadSceneMode mode)
        {
            if (scene is int) LoadNow((int)scene, null, mode);
            else LoadNow(-1, (string)scene, mode);
        }

        internal static void LoadNow(int buildIndex, string name, LoadSceneMode mode)
        {
            List<KeyValuePair<string, string[]>> scenes = Engine.s_Scenes;
            string[] types = new string[0];
            if (name == null)
            {
                if (buildIndex < 0 || buildIndex >= scenes.Count)
                {
                    Debug.LogError("Cannot load scene: Invalid scene build index " + buildIndex);
                    return;
                }
                name = scenes[buildIndex].Key;
                types = scenes[buildIndex].Value;
            }
            else
            {
                buildIndex = scenes.FindIndex(s => s.Key == name);
                if (buildIndex < 0) buildIndex = scenes.FindIndex(s => string.Equals(s.Key, name, System.StringComparison.OrdinalIgnoreCase));
                if (buildIndex >= 0)
                {
                    types = scenes[buildIndex].Value;
                }
                else
                {
                    // An unregistered name still loads, as an empty scene, unlike Unity, which
                    // logs an error and loads nothing.
                    Debug.LogWarning("Scene '" + name + "' is not registered: it loads empty.");
                }
            }
            if (mode == LoadSceneMode.Single)
            {
                Engine.DestroySceneObjects();
                s_Loaded.Clear();
            }
            Scene loaded = new Scene(++s_NextHandle, name);
            s_Loaded[loaded.m_Handle] = loaded;
            if (mode == LoadSceneMode.Single)
            {
                s_Active = loaded;
                Time.LevelLoaded();
            }
            Scene keep = s_Active;
            s_Active = loaded;
            Engine.MakeSceneObjects(types);
            if (mode != LoadSceneMode.Single) s_Active = keep;
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_AsyncLoads.Clear();
            s_Loaded.Clear();
            s_NextHandle++;
            s_Active = new Scene(s_NextHandle, "");
            s_Loaded[s_NextHandle] = s_Active;
        }
    }
}
