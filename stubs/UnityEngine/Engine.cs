// Stand-in for the Unity engine's player loop: the frame loop that the host's Main and the tests
// drive, the registry of live objects, the life cycle calls and the scene registry.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Game seconds that one frame lasts (Time.unscaledDeltaTime).</summary>
        public static float frameTime = 1f / 30f;

        /// <summary>Real milliseconds each frame sleeps, so replies from other threads can come in
        /// while game time runs.</summary>
        public static int frameSleepMilliseconds = 1;

        /// <summary>Set by Application.Quit.</summary>
        public static bool quitRequested;

        /// <summary>Called for each of the game's components of a scene's root object and of the blank
        /// objects under it, once they are made and their inspector fields are filled, before their
        /// Awake: the place to set what a scene file would set.</summary>
        public static event Action<Component> sceneComponentMade;

        /// <summary>Called for each of the game's components of a blank prefab and of the blank objects
        /// under it, once they are made and their inspector fields are filled: the place to set what a
        /// prefab file would set.</summary>
        public static event Action<Component> prefabComponentMade;

        private static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        private static readonly List<Invocation> s_Invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<string, string[]>> s_Scenes = new List<KeyValuePair<string, string[]>>();
        internal static readonly Dictionary<string, string[]> s_Prefabs = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
        private static bool s_Started;
        private static bool s_InFrame;
        private static bool s_QuitSent;

        private sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
        }

        /// <summary>The live GameObjects (not destroyed, not prefabs) in creation order.</summary>
        public static IReadOnlyList<GameObject> gameObjects
        {
            get { return s_GameObjects.ToArray(); }
        }

        /// <summary>Registers a scene: its root objects are one GameObject per type (full name of a
        /// component found among the loaded assemblies at load time). Build index = order.</summary>
        public static void RegisterScene(string name, params string[] componentTypeNames)
        {
            s_Scenes.Add(new KeyValuePair<string, string[]>(name, componentTypeNames ?? new string[0]));
        }

        /// <summary>Registers the components (full type names) that the blank prefab of that asset name
        /// carries, for prefabs not named like their component's class; a name ending in '/' is a
        /// folder of Resources, for the prefabs loaded from it that have no entry of their own.</summary>
        public static void RegisterPrefab(string name, params string[] componentTypeNames)
        {
            s_Prefabs[name] = componentTypeNames ?? new string[0];
        }

        /// <summary>A new empty child object of parent, in parent's scene, or in its prefab (out of the
        /// scenes) when parent is part of a prefab.</summary>
        public static GameObject NewChild(GameObject parent, string name)
        {
            return Cloner.NewObject(name, parent, false);
        }

        /// <summary>Gives the null inspector fields of the game's components in the tree blanks, as
        /// the engine does for the components of scenes and prefabs (for components added to them
        /// later).</summary>
        public static void FillInspectorFields(GameObject root)
        {
            Cloner.FillInspectorFields(root);
        }

        /// <summary>What the player does at start: runs the [RuntimeInitializeOnLoadMethod] methods
        /// and loads the scene of build index 0.</summary>
        public static void Start()
        {
            if (s_Started) return;
            s_Started = true;
            RunInitializeMethods(true);
            if (s_Scenes.Count > 0) SceneManager.LoadNow(0, null, LoadSceneMode.Single);
            RunInitializeMethods(false);
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                RunFrame();
            }
        }

        /// <summary>Runs frames until the condition holds (true) or maxFrames have run (false).</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            if (condition()) return true;
            for (int i = 0; i < maxFrames; i++)
            {
                RunFrame();
                if (condition()) return true;
            }
            return false;
        }

        public static void RunFrame()
        {
            if (s_InFrame)
            {
                Debug.LogError("Engine.RunFrame called inside a frame.");
                return;
            }
            if (!s_Started) Start();
            s_InFrame = true;
            try
            {
                Time.BeginFrame(frameTime);
                SceneManager.Update();
                CallStarts();
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Messages.Call(b, Messages.Of(b.GetType()).Update);
                }
                RunInvokes();
                Animation.FireEvents();
                Coroutine.Resume(Coroutine.Phase.Update);
                Animator.UpdateAll();
                AI.NavMeshAgent.UpdateAll();
                // Physics steps once per frame here, after Update, and no FixedUpdate is sent;
                // Unity steps physics at a fixed rate before Update and calls FixedUpdate at each
                // step.
                Physics.Simulate();
                foreach (MonoBehaviour b in s_Behaviours.ToArray())
                {
                    if (b.m_Started && b.isActiveAndEnabled && !b.m_Destroyed) Messages.Call(b, Messages.Of(b.GetType()).LateUpdate);
                }
                Coroutine.Resume(Coroutine.Phase.EndOfFrame);
                RunDestroys();
                if (quitRequested) Quit();
            }
            finally
            {
                s_InFrame = false;
            }
            if (frameSleepMilliseconds > 0) Thread.Sleep(frameSleepMilliseconds);
        }

        /// <summary>What the player does when it quits: OnApplicationQuit to every behaviour and
        /// PlayerPrefs saved.</summary>
        public static void Quit()
        {
            quitRequested = true;
            if (s_QuitSent) return;
            s_QuitSent = true;
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (!b.m_Destroyed) Messages.Call(b, Messages.Of(b.GetType()).OnApplicationQuit);
            }
            PlayerPrefs.Save();
        }

        /// <summary>For tests: destroys everything, clears the scene registry, the in-memory
        /// PlayerPrefs (read again from their file when next used), caches, and resets time.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Destroys.Clear();
            s_Invokes.Clear();
            s_Scenes.Clear();
            s_Prefabs.Clear();
            Coroutine.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Physics.Reset();
            AssetBundle.Reset();
            PlayerPrefs.Reset();
            Time.Reset();
            Random.InitState(0);
            Application.Reset();
            sceneComponentMade = null;
            prefabComponentMade = null;
            quitRequested = false;
            s_QuitSent = false;
            s_Started = false;
        }

        /// <summary>The instances of a registry (added as they are made) that are not destroyed; the
        /// destroyed ones leave it.</summary>
        internal static T[] Undestroyed<T>(List<T> registry) where T : Object
        {
            lock (registry)
            {
                registry.RemoveAll(o => o.m_Destroyed);
                return registry.ToArray();
            }
        }

        // Type lookup

        private static readonly Dictionary<string, Type> s_TypeCache = new Dictionary<string, Type>();

        private static bool IsSystemAssembly(Assembly a)
        {
            string n = a.GetName().Name;
            return n.StartsWith("System") || n.StartsWith("Microsoft") || n == "mscorlib" || n == "netstandard"
                || n.StartsWith("xunit") || n.StartsWith("testhost") || n.StartsWith("Newtonsoft");
        }

        internal static List<Assembly> GameAssemblies()
        {
            List<Assembly> list = new List<Assembly>();
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!a.IsDynamic && !IsSystemAssembly(a)) list.Add(a);
            }
            return list;
        }

        internal static Type[] TypesOf(Assembly a)
        {
            try
            {
                return a.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                List<Type> list = new List<Type>();
                foreach (Type t in e.Types)
                {
                    if (t != null) list.Add(t);
                }
                return list.ToArray();
            }
        }

        /// <summary>A type by full name among the loaded assemblies (and those they reference).</summary>
        public static Type FindType(string fullName)
        {
            Type found;
            if (s_TypeCache.TryGetValue(fullName, out found) && found != null) return found;
            foreach (Assembly a in GameAssemblies())
            {
                found = a.GetType(fullName);
                if (found != null) break;
            }
            if (found == null)
            {
                foreach (Assembly a in GameAssemblies())
                {
                    foreach (AssemblyName r in a.GetReferencedAssemblies())
                    {
                        try
                        {
                            Type t = Assembly.Load(r).GetType(fullName);
                            if (t != null) found = t;
                        }
                        catch (Exception)
                        {
                        }
                        if (found != null) break;
                    }
                    if (found != null) break;
                }
            }
            s_TypeCache[fullName] = found;
            return found;
        }

        private static void RunInitializeMethods(bool beforeSceneLoad)
        {
            foreach (Assembly a in GameAssemblies())
            {
                foreach (Type t in TypesOf(a))
                {
                    if (t.IsGenericTypeDefinition) continue;
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attr = m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>();
                        if (attr == null || m.GetParameters().Length != 0) continue;
                        // Every load type except BeforeSceneLoad runs here after the first scene
                        // loads, whereas Unity runs SubsystemRegistration, AfterAssembliesLoaded
                        // and BeforeSplashScreen even before BeforeSceneLoad.
                        if ((attr.loadType == RuntimeInitializeLoadType.BeforeSceneLoad) == beforeSceneLoad) Messages.Call(null, m);
                    }
                }
            }
        }

        // Registry

        internal static void Register(GameObject go)
        {
            go.m_SceneHandle = SceneManager.ActiveHandle;
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy)) continue;
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (GameObject go in s_GameObjects.ToArray())
                {
                    if (go.name == name && go.activeInHierarchy) return go;
                }
                return null;
            }
            string path = name.TrimStart('/');
            int slash = path.IndexOf('/');
            string rootName = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Transform.m_Parent != null || go.name != rootName) continue;
                Transform t = slash < 0 ? go.m_Transform : go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }

        // Life cycle

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (go == null || type == null) return null;
            if (type == typeof(Transform)) return go.m_Transform;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AddComponent: cannot add " + type.FullName);
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && go.GetComponent(t) == null) AddComponent(go, t);
                }
            }
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) Cloner.FillDataFields(mb);
            if (mb != null && go.activeInHierarchy) Awaken(mb);
            return c;
        }

        private static void Awaken(MonoBehaviour b)
        {
            if (!b.m_Awakened)
            {
                b.m_Awakened = true;
                s_Behaviours.Add(b);
                Messages.Call(b, Messages.Of(b.GetType()).Awake);
            }
            if (!b.m_Destroyed && b.m_Enabled && !b.m_EnableCalled && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                Messages.Call(b, Messages.Of(b.GetType()).OnEnable);
            }
        }

        private static void Disable(MonoBehaviour b)
        {
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            Messages.Call(b, Messages.Of(b.GetType()).OnDisable);
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            if (active)
            {
                if (!go.activeInHierarchy) return;
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && !mb.m_Destroyed && go.activeInHierarchy) Awaken(mb);
                    // An Animation set to play automatically plays its default clip when it becomes active.
                    Animation animation = c as Animation;
                    if (animation != null && animation.enabled && animation.playAutomatically && animation.clip != null && go.activeInHierarchy) animation.Play();
                }
                foreach (Transform child in go.m_Transform.m_Children.ToArray())
                {
                    if (child.m_GameObject.m_ActiveSelf) HierarchyActiveChanged(child.m_GameObject, true);
                }
            }
            else
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    Disable(mb);
                    Coroutine.StopAll(mb);
                }
                foreach (Transform child in go.m_Transform.m_Children.ToArray())
                {
                    if (child.m_GameObject.m_ActiveSelf) HierarchyActiveChanged(child.m_GameObject, false);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || !mb.m_Awakened || mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Awaken(mb);
            else Disable(mb);
        }

        private static void CallStarts()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Started || b.m_Destroyed || !b.isActiveAndEnabled) continue;
                b.m_Started = true;
                object result = Messages.Call(b, Messages.Of(b.GetType()).Start);
                System.Collections.IEnumerator routine = result as System.Collections.IEnumerator;
                if (routine != null) b.StartCoroutine(routine);
            }
        }

        // Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, delay <= 0f ? float.MinValue : Time.time + delay));
        }

        private static void RunDestroys()
        {
            if (s_Destroys.Count == 0) return;
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            for (int i = s_Destroys.Count - 1; i >= 0; i--)
            {
                if (s_Destroys[i].Value <= Time.time)
                {
                    due.Insert(0, s_Destroys[i]);
                    s_Destroys.RemoveAt(i);
                }
            }
            foreach (KeyValuePair<Object, float> d in due)
            {
                DestroyNow(d.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy) HierarchyActiveChanged(go, false);
                DestroyTree(go);
                Transform p = go.m_Transform.m_Parent;
                if (p != null) p.m_Children.Remove(go.m_Transform);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    EndBehaviour(mb);
                }
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null)
            {
                Messages.Call(so, Messages.Find(so.GetType(), "OnDisable", 0));
                Messages.Call(so, Messages.Find(so.GetType(), "OnDestroy", 0));
            }
            obj.m_Destroyed = true;
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null) EndBehaviour(mb);
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                DestroyTree(child.m_GameObject);
            }
            go.m_Destroyed = true;
            s_GameObjects.Remove(go);
        }

        private static void EndBehaviour(MonoBehaviour mb)
        {
            if (mb.m_Ending) return;
            mb.m_Ending = true;
            Coroutine.StopAll(mb);
            s_Invokes.RemoveAll(i => i.owner == (object)mb);
            if (mb.m_Awakened) Messages.Call(mb, Messages.Of(mb.GetType()).OnDestroy);
            mb.m_Destroyed = true;
            s_Behaviours.Remove(mb);
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            s_Invokes.Add(new Invocation { owner = owner, method = method, due = Time.time + time });
        }

        private static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (inv.due > Time.time || !s_Invokes.Contains(inv)) continue;
                s_Invokes.Remove(inv);
                if (inv.owner.m_Destroyed) continue;
                MethodInfo m = Messages.FindNamed(inv.owner.GetType(), inv.method);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                    continue;
                }
                Messages.Call(inv.owner, m, Messages.Arguments(m));
            }
        }

        // Scenes and prefabs

        private static void Made(Action<Component> handler, Component c)
        {
            if (handler == null) return;
            try
            {
                handler(c);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>Calls the handler for each MonoBehaviour in the tree, parents first.</summary>
        private static void TreeMade(Action<Component> handler, GameObject root)
        {
            foreach (Component c in root.m_Components.ToArray())
            {
                if (c is MonoBehaviour) Made(handler, c);
            }
            foreach (Transform child in root.m_Transform.m_Children.ToArray())
            {
                TreeMade(handler, child.m_GameObject);
            }
        }

        internal static void PrefabMade(GameObject go)
        {
            TreeMade(prefabComponentMade, go);
        }

        internal static void PrefabComponentMade(Component c)
        {
            Made(prefabComponentMade, c);
        }

        /// <summary>Makes a scene's root objects: inspector fields filled, sceneComponentMade called,
        /// then Awake/OnEnable as the objects become active.</summary>
        internal static void MakeSceneObjects(string[] typeNames)
        {
            List<GameObject> made = new List<GameObject>();
            foreach (string typeName in typeNames)
            {
                Type t = FindType(typeName);
                if (t == null || !typeof(Component).IsAssignableFrom(t))
                {
                    Debug.LogWarning("Scene object type not found: " + typeName);
                    continue;
                }
                GameObject go = new GameObject(t.Name);
                go.m_ActiveSelf = false;
                Component c = AddComponent(go, t);
                if (c == null) continue;
                Cloner.FillInspectorFields(go);
                TreeMade(sceneComponentMade, go);
                made.Add(go);
            }
            foreach (GameObject go in made)
            {
                go.SetActive(true);
            }
        }

        /// <summary>Destroys the root objects (with their children) that are not DontDestroyOnLoad.</summary>
        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Transform.m_Parent == null && go.m_SceneHandle != SceneManager.DontDestroyOnLoadHandle)
                {
                    DestroyNow(go);
                }
            }
        }
    }
}
