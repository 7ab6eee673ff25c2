// Stand-in for the Unity player (the host program) and the device: Main registers the scenes and what
// the scene and prefab files (not here) hold, makes the first scene and runs the frame loop; standard
// input gives the user's touches, one per line:
//   tap <Component> <method>            calls the method (no or default arguments) on the active instance
//   type <Component> <field> <text>     sets the value of the UIInput held in that field (a.b: in field
//                                       b of its field a)
//   wait <frames>                       runs frames
//   drag <Component> [<Component>]      drags the first one's object and drops it on the second one's (or
//                                       on nothing)
// <Component>#<n> names the n-th active instance (from 1, in the order the screen lists them) instead.
// After each line it prints the open screens and the texts of their active labels. It stops at the end
// of input or when Application.Quit was called. GAME_SERVER (default http://127.0.0.1:5080, the server
// stand-in's default) is the proxy that the game's requests (BestHTTP's and WWW's) go through. The tests call the
// same public methods.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;

public static partial class Player
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>Frames run after the first scene is made, before the first line of input.</summary>
    public const int StartFrames = 90;

    public static int Main(string[] args)
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        UseServer(new Uri(string.IsNullOrEmpty(server) ? "http://127.0.0.1:5080" : server));

        Start();
        Engine.RunFrames(StartFrames);
        PrintScreens();

        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                Do(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e));
            }
            PrintScreens();
        }
        Engine.Quit();
        return 0;
    }

    /// <summary>The device's network goes through the server stand-in: BestHTTP's proxy, and the
    /// system proxy that the engine's WWW uses.</summary>
    public static void UseServer(Uri server)
    {
        BestHTTP.HTTPManager.Proxy = new BestHTTP.HTTPProxy(server);
        System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy(server);
    }

    /// <summary>What the player does when it is launched: registers the scenes, the prefabs and what
    /// their files hold, and makes the first scene.</summary>
    public static void Start()
    {
        RegisterScenes();
        RegisterPrefabs();
        bool firstScene = true;
        Engine.sceneComponentMade += component =>
        {
            // The first scene's GameManager is the one the player starts with (not played from an editor).
            if (firstScene && component is Rs2.GameManager) SetMember(component, "isFirst", true);
            SetFileValues(component);
        };
        Engine.prefabComponentMade += SetFileValues;
        Engine.Start();
        firstScene = false;
    }

    /// <summary>The scenes by the names Rs2.SceneManager loads (the values of Rs2.SceneType); build index 0
    /// is Start.</summary>
    private static void RegisterScenes()
    {
        List<string> names = new List<string> { "Start" };
        foreach (string n in Enum.GetNames(typeof(Rs2.SceneType)))
        {
            if (n != "Unknown" && !names.Contains(n)) names.Add(n);
        }
        foreach (string n in names)
        {
            Engine.RegisterScene(n, SceneObjects(n));
        }
        RegisterGuildScenes();
    }

    private static string[] SceneObjects(string scene)
    {
        switch (scene)
        {
            case "Start":
                // TimeManager and ChatManager keep their inspector values (timeSyncInterval; the chat
                // history's length and the reconnect interval) from a scene, and live from the start
                // on (DontDestroyOnLoad in their Init).
                return new[] { "Rs2.StartSceneController", "Rs2.GameManager", "Rs2.TimeManager", "Rs2.ChatManager" };
            case "Lobby":
                // The square's players spawn at the points of PlayerSpawnPoints; the play camera follows
                // the local one. The lobby's screen is in the scene (only the guild hall loads it), and
                // the dialogs opened from it go through DialogMenuManager. Objects that others refer to
                // come first. A move's destination shows the scene's DestinationMarker. The square's
                // InputManager is the scene's, so the local player's moves listen to it from its spawn.
                return new[] { "Rs2.MainPlayCamera", "Rs2.InputManager", "Rs2.PlayerSpawnPoints", "Rs2.SquareManager", "Rs2.LobbySceneController",
                    "Rs2.DialogLobby", "Rs2.DialogMenuManager", "Rs2.ChatDialogManager", "Rs2.DestinationMarker" };
            case "GuildHall":
                return new[] { "Rs2.MainPlayCamera", "Rs2.InputManager", "Rs2.PlayerSpawnPoints", "Rs2.SquareManager", "Rs2.LobbySceneController",
                    "Rs2.ChatDialogManager", "Rs2.DestinationMarker" };
            case "ScenarioStage":
            case "Tutorial":
                return new[] { "Rs2.ScenarioStageSceneController" };
            case "gymnasium_1":
                // The job experience stage: a stage's scene, its level config its own (Player.Modes.cs).
                return StageSceneObjects;
            case "CharacterSelect":
            case "CharacterCreate":
                // HomeRotate, on the models shown, turns them with the play camera.
                return new[] { "Rs2." + scene + "SceneController", "Rs2.MainPlayCamera" };
            default:
                string controller = "Rs2." + scene + "SceneController";
                return Engine.FindType(controller) != null ? new[] { controller } : new string[0];
        }
    }

    // What the scene and prefab files hold, as the code shows it

    /// <summary>GUI prefabs whose name is not their component's class name (by the names the code loads
    /// them with), and the components the code gets from them.</summary>
    private static void RegisterPrefabs()
    {
        Engine.RegisterPrefab(Rs2.Names.four33TermsPrefabName, "Rs2.Four33Terms", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab(Rs2.Names.four33NoticePrefabName, "Rs2.Four33Notice");
        Engine.RegisterPrefab(Rs2.Names.four33QuitPrefabName, "Rs2.Four33Quit", "Rs2.GUIDepthObject");
        Engine.RegisterPrefab("waiting", "Rs2.GuiWaiting");
        Engine.RegisterPrefab("CommonMessageBox", "Rs2.DialogMessageBox");
        // Particles, by the folders ResourceManager loads them from (ObjectPool hands out their Particle).
        Engine.RegisterPrefab(Rs2.ResourceManager.particleFolder, "Rs2.Particle");
        Engine.RegisterPrefab(Rs2.ResourceManager.particleCharFolder, "Rs2.Particle");
        // The items of grids: the slot and what the grid's owner gets from it.
        Engine.RegisterPrefab("CharSelectSlot", "Rs2.CharSelectSlot", "Rs2.GridItemClick", "UIToggle");

        // The players' prefabs, by the avatar asset names of the player table: the parts that
        // BaseEntity, BaseCharacter, Player, CharacterAnimation and CharacterFx get from their object and use
        // (the model's Animator and MecanimEventCallback may be on the object or a child).
        string[] player = { "Rs2.Player", "UnityEngine.CharacterController", "Rs2.PlayerMovement", "Rs2.CharacterEquipment",
            "Rs2.PlayerAnimation", "Rs2.CharacterNetwork", "Rs2.PlayerSkill", "Rs2.PlayerFx", "Rs2.CostumeController", "UnityEngine.Animator",
            "Rs2.MecanimEventCallback" };
        TextAsset players = Resources.Load<TextAsset>("tables/player_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(players.text).Root.Elements())
        {
            string asset = (string)row.Attribute("avatar_asset_name");
            if (!string.IsNullOrEmpty(asset)) Engine.RegisterPrefab(asset, player);
        }
        Engine.RegisterPrefab("p_dummy", player);
        // Each area's prefabs (Player.<Area>.cs).
        RegisterInventoryPrefabs();
        RegisterSupportersPrefabs();
        RegisterShopsPrefabs();
        RegisterSocialPrefabs();
        RegisterGuildPrefabs();
        RegisterBattlePrefabs();
        RegisterModesPrefabs();
        RegisterMultiplayerPrefabs();
        // The weapons' models, by the asset names of the equip table (CharacterEquipment loads the
        // weapons' models only).
        TextAsset equips = Resources.Load<TextAsset>("tables/equip_table");
        foreach (System.Xml.Linq.XElement row in System.Xml.Linq.XDocument.Parse(equips.text).Root.Elements())
        {
            string asset = (string)row.Attribute("asset_name");
            Rs2.EquipType.Value type = (Rs2.EquipType.Value)(int)row.Attribute("equip_type");
            if (!string.IsNullOrEmpty(asset) && Rs2.EquipType.isWeapon(type)) Engine.RegisterPrefab(asset, "Rs2.WeaponItem");
        }
    }

    /// <summary>The values that the scene or prefab file gives a component, once the component is made
    /// and its blank fields are filled (before its Awake).</summary>
    private static void SetFileValues(Component c)
    {
        if (SetInventoryFileValues(c)) return;
        if (SetSupportersFileValues(c)) return;
        if (SetShopsFileValues(c)) return;
        if (SetSocialFileValues(c)) return;
        if (SetGuildFileValues(c)) return;
        if (SetBattleFileValues(c)) return;
        if (SetModesFileValues(c)) return;
        if (SetMultiplayerFileValues(c)) return;
        if (c is Rs2.TitleSceneController)
        {
            // The update's progress shows under its root, the id and password inputs in the login section.
            object update = GetMember(c, "updateInfo");
            Under((GameObject)GetMember(update, "root"), update, "progressSlider", "progressLabel", "message");
            Under((GameObject)GetMember(c, "login"), c, "id", "password");
        }
        else if (c is Rs2.CartoonLoading)
        {
            // The comic panels and the progress show under its root, hidden until show(true).
            object gui = GetMember(c, "guiLinker");
            GameObject root = (GameObject)GetMember(gui, "root");
            Under(root, gui, "targetTexture", "message", "progressBar", "progressLabel");
            root.SetActive(false);
        }
        else if (c is Rs2.TimeManager)
        {
            // Seconds between server time syncs; the code gives no number.
            SetMember(c, "timeSyncInterval", 60);
        }
        else if (c is Rs2.CharacterCreateSceneController)
        {
            // The GUI prefab it loads is the one carrying UICharacterCreate.
            SetMember(c, "prefabName", typeof(Rs2.UICharacterCreate).Name);
        }
        else if (c is Rs2.UICharacterCreate)
        {
            // One toggle per job, in the order of JobType (setSelectCharacter picks jobButton[job - 1]);
            // the job shown first is the first one.
            SetMember(c, "jobButton", Children<UIToggle>(c, "jobButton", Rs2.JobType.Value.Boundary - Rs2.JobType.Value.Invalid - 1));
            SetMember(c, "selectedJobForCharacterCreate", Rs2.JobType.Value.Invalid + 1);
            // The name is typed in the name popup; the prices show with their object.
            Under((GameObject)GetMember(c, "nickNamePopup"), c, "inputName");
            object cost = GetMember(c, "avatarCost");
            Under((GameObject)GetMember(cost, "costObject"), cost, "goldIcon", "cashIcon", "subcashIcon", "goldCost", "cashCost", "subcashCost");
        }
        else if (c is Rs2.DialogGameInfoUI)
        {
            // The back button is a sprite holding the arrow sprite (hideBackButton moves its first child).
            GameObject back = Carry((GameObject)GetMember(c, "arrowBtn"), typeof(UISprite));
            Carry(Engine.NewChild(back, "arrow"), typeof(UISprite));
        }
        else if (c is Rs2.CharacterSelectSceneController)
        {
            // The nickname dialog is the input that CreateNickName handles, answering to this scene.
            GameObject dialog = (GameObject)GetMember(c, "dlgNickName");
            dialog.AddComponent<Rs2.CreateNickName>().ctrl = (Rs2.CharacterSelectSceneController)c;
            Carry(dialog);
            // The dialogs open only when the code shows them.
            dialog.SetActive(false);
            GameObject delete = (GameObject)GetMember(c, "dlgDeleteAvatar");
            Under(delete, c, "inputDeleteAvatarName");
            delete.SetActive(false);
            SetGridItem((Rs2.GridController)GetMember(c, "_avatarSlotGridController"), "CharSelectSlot");
        }
        else if (c is Rs2.SquareManager)
        {
            // The square's NPCs come from the prefab carrying SquareNpcsController; the guild hall
            // scene's square is the guild hall. A head message's HUD is a copy of hudTextPrefab.
            SetMember(c, "squareNpcsPrefab", typeof(Rs2.SquareNpcsController).Name);
            SetMember(c, "isGuildHall", IsGuildHallScene());
            Carry(((Rs2.SquareManager)c).hudTextPrefab, typeof(Rs2.HeadMessageHelper), typeof(UIFollowTarget));
        }
        else if (c is Rs2.LobbySceneController)
        {
            // The lobby's camera is the scene's play camera; in the guild hall it loads the lobby's screen.
            SetReference(c, "lobbyCamera", SceneComponent<Rs2.MainPlayCamera>());
            // The close-up camera pitches and zooms around the character shown, and keeps its
            // vanishing point.
            Carry(((Component)GetMember(c, "closeupCamera")).gameObject, typeof(Rs2.CameraPitchZoom), typeof(Rs2.SetVanishPoint));
            // The square's head texts (the players' nicknames) and the invitations' mark show in the
            // scene's UI.
            Transform ui = ((UIRoot)GetMember(c, "uiRoot")).transform;
            SceneComponent<Rs2.SquareManager>().hudRoot.transform.SetParent(ui, false);
            ((Transform)GetMember(c, "invitationParent")).SetParent(ui, false);
            // The lobby's UI camera, under its UI root, draws the UI layer (30).
            if (!IsGuildHallScene()) Carry(Engine.NewChild(ui.gameObject, "uiCamera"), typeof(Camera), typeof(UICamera)).GetComponent<Camera>().cullingMask = 1 << 30;
            if (IsGuildHallScene())
            {
                SetMember(c, "isGuildHall", true);
                SetMember(c, "lobbyGUIName", typeof(Rs2.DialogLobby).Name);
            }
        }
        else if (c is Rs2.DialogLobby)
        {
            // The lobby's screen is a panel. In the lobby scene it holds what the guild hall's
            // LobbySceneController gives it.
            c.gameObject.AddComponent<UIPanel>();
            // In the guild hall, its prefab refers to the hall's controller, given when it is loaded.
            if (IsGuildHallScene()) SetReference(c, "lobbySceneController", null);
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Lobby") return;
            Rs2.LobbySceneController controller = SceneComponent<Rs2.LobbySceneController>();
            SetReference(c, "uiRoot", (UIRoot)GetMember(controller, "uiRoot"));
            ((Rs2.DialogLobby)c).ex_lobbyCamera = SceneComponent<Rs2.MainPlayCamera>();
            SetReference(GetMember(c, "closeUpContents"), "addRootCloseUp", (GameObject)GetMember(controller, "addRootCloseUp"));
            SetReference(c, "lobbySceneController", controller);
            SetReference(c, "invitationParent", (Transform)GetMember(controller, "invitationParent"));
            SetReference(GetMember(c, "closeUpContents"), "entityCamera", (UICamera)GetMember(controller, "entityCamera"));
        }
        else if (c is Rs2.DialogMenuManager)
        {
            // The menus are under the scene's UI root (the progress boxes they open find it).
            c.gameObject.AddComponent<UIRoot>();
            // The dialogs opened from the lobby show the lobby's game info bar.
            Rs2.DialogLobby lobby = SceneComponent<Rs2.DialogLobby>();
            if (lobby != null) SetReference(c, "gameInfoUI", lobby.ex_dialogGameInfoUI);
        }
        else if (c is Rs2.ChatDialogManager)
        {
            // The chat dialog it opens is the GUI prefab carrying ChatDlgCtrl.
            SetMember(c, "chatDialogBundleName", typeof(Rs2.ChatDlgCtrl).Name);
        }
        else if (c is Rs2.AccountInfoPopup)
        {
            // The avatar tab and the representative supporter tab.
            SetMember(c, "_tabs", Children<UIToggle>(c, "tab", 2));
        }
        else if (c is Rs2.GradeStar)
        {
            // Five star sprites (setGrade sets all five).
            SetMember(c, "stars", Children<UISprite>(c, "star", 5));
        }
        else if (c is Rs2.DialogQuestMiniPopup)
        {
            // The new-marks are sprites (their sprite names are set).
            object buttons = GetMember(c, "guiButtonList");
            foreach (string mark in new[] { "townNewFlag", "jobChangeNewFlag", "eventNewFlag", "challengeNewFlag" })
            {
                Carry((GameObject)GetMember(buttons, mark), typeof(UISprite));
            }
        }
        else if (c is Rs2.MainPlayCamera)
        {
            // A camera, holding the fader of what stands between it and the player (Player gets it
            // from the camera's children).
            c.gameObject.AddComponent<Camera>();
            Carry(Engine.NewChild(c.gameObject, "fadeCameraObstacle"), typeof(Rs2.FadeCameraObstacle));
        }
        else if (c is Rs2.Player)
        {
            // A character's head message is a child of it (HeadMessage finds its character as its parent).
            Carry(Engine.NewChild(c.gameObject, "headMessage"), typeof(Rs2.HeadMessage));
            // Its model is a skinned mesh with its material (a costume's mesh takes its place).
            GameObject model = Carry(Engine.NewChild(c.gameObject, "model"), typeof(SkinnedMeshRenderer));
            model.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
        }
        else if (c is Rs2.GridController)
        {
            // A grid lays out the copies of its item (GridController gets the UIGrid in its Awake).
            if (c.GetComponent<UIGrid>() == null) c.gameObject.AddComponent<UIGrid>();
        }
    }

    /// <summary>Moves the blank objects of the holder's fields under root (widgets shown and hidden with it).</summary>
    private static void Under(GameObject root, object holder, params string[] fields)
    {
        foreach (string field in fields)
        {
            ((Component)GetMember(holder, field)).transform.SetParent(root.transform, false);
        }
    }

    /// <summary>count blank child objects of c, each carrying a T (an array field's entries).</summary>
    private static T[] Children<T>(Component c, string name, int count) where T : Component
    {
        T[] children = new T[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = Carry(Engine.NewChild(c.gameObject, name + i), typeof(T)).GetComponent<T>();
        }
        return children;
    }

    /// <summary>Points a field at another object of the scene, in place of the blank one made for it.</summary>
    private static void SetReference(object holder, string field, UnityEngine.Object value)
    {
        UnityEngine.Object blank = GetMember(holder, field) as UnityEngine.Object;
        GameObject blankObject = blank is Component ? ((Component)blank).gameObject : blank as GameObject;
        if (blankObject != null && blankObject.transform.parent != null) UnityEngine.Object.DestroyImmediate(blankObject);
        SetMember(holder, field, value);
    }

    /// <summary>The component T among the objects made so far (a scene's objects are inactive until all
    /// are made).</summary>
    private static T SceneComponent<T>() where T : Component
    {
        foreach (GameObject go in Engine.gameObjects)
        {
            T found = go.GetComponent<T>();
            if (found != null) return found;
        }
        return null;
    }

    /// <summary>Adds the components to the object as its scene or prefab file holds them (their blank
    /// fields filled).</summary>
    private static GameObject Carry(GameObject go, params System.Type[] components)
    {
        foreach (System.Type t in components)
        {
            go.AddComponent(t);
        }
        Engine.FillInspectorFields(go);
        return go;
    }

    /// <summary>A grid's item is a prefab (registered above), not a blank child of the grid.</summary>
    private static void SetGridItem(Rs2.GridController grid, string prefabName)
    {
        if (grid.item != null && grid.item.transform.parent == grid.transform) UnityEngine.Object.DestroyImmediate(grid.item);
        grid.item = Resources.Load<GameObject>(prefabName);
    }

    // The device: touches and typing

    /// <summary>count new objects of the serializable class T (an array field's entries), their
    /// object fields holding blank child objects of c that carry the field's component.</summary>
    private static T[] DataObjects<T>(Component c, string name, int count) where T : new()
    {
        T[] items = new T[count];
        for (int i = 0; i < count; i++)
        {
            // Boxed, so that the fields of a struct are set on the entry itself.
            object item = new T();
            foreach (System.Reflection.FieldInfo f in typeof(T).GetFields(Members))
            {
                // Fields the inspector shows (public or [SerializeField], not [HideInInspector]).
                if (f.GetValue(item) != null || f.IsDefined(typeof(HideInInspector), true)
                    || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                if (f.FieldType == typeof(GameObject))
                {
                    f.SetValue(item, Engine.NewChild(c.gameObject, name + i + "." + f.Name));
                }
                else if (typeof(Component).IsAssignableFrom(f.FieldType))
                {
                    GameObject go = Carry(Engine.NewChild(c.gameObject, name + i + "." + f.Name), f.FieldType);
                    f.SetValue(item, go.GetComponent(f.FieldType));
                }
            }
            items[i] = (T)item;
        }
        return items;
    }

    /// <summary>count blank child objects of c (a GameObject array field's entries).</summary>
    private static GameObject[] ChildObjects(Component c, string name, int count)
    {
        GameObject[] children = new GameObject[count];
        for (int i = 0; i < count; i++)
        {
            children[i] = Engine.NewChild(c.gameObject, name + i);
        }
        return children;
    }

    /// <summary>A grid whose rows are the prefab of that name; kindField (when given) is the kind of row
    /// the prefab sets.</summary>
    private static Rs2.GridController Rows(Rs2.GridController grid, string prefab, string kindField = null, object kind = null)
    {
        if (grid.GetComponent<UIGrid>() == null) grid.gameObject.AddComponent<UIGrid>();
        SetGridItem(grid, prefab);
        if (kindField != null)
        {
            foreach (Component row in grid.item.GetComponents<Component>())
            {
                if (row.GetType().GetField(kindField, Members) != null) SetMember(row, kindField, kind);
            }
        }
        return grid;
    }

    /// <summary>Runs one line of input: tap, type or wait.</summary>
    public static void Do(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "tap":
                if (parts.Length < 3) throw new ArgumentException("tap <Component> <method>");
                Tap(parts[1], parts[2]);
                break;
            case "type":
                if (parts.Length < 3) throw new ArgumentException("type <Component> <field> <text>");
                Type(parts[1], parts[2], parts.Length > 3 ? parts[3] : "");
                break;
            case "wait":
                Engine.RunFrames(parts.Length > 1 ? int.Parse(parts[1]) : 1);
                break;
            case "drag":
                if (parts.Length < 2) throw new ArgumentException("drag <Component> [<Component>]");
                Drag(parts[1], parts.Length > 2 ? parts[2] : null);
                break;
            default:
                throw new ArgumentException("unknown command: " + parts[0]);
        }
    }

    /// <summary>A touch on a button wired to that handler of the active component (or of another component
    /// of its object, which a touch on the object reaches too); then one frame.</summary>
    public static void Tap(string component, string methodName)
    {
        Component found = Find(component);
        List<Component> receivers = new List<Component> { found };
        receivers.AddRange(found.GetComponents<Component>());
        foreach (Component target in receivers)
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            foreach (MethodInfo m in t.GetMethods(Members | BindingFlags.DeclaredOnly))
            {
                if (m.Name != methodName || m.IsGenericMethodDefinition) continue;
                ParameterInfo[] ps = m.GetParameters();
                object[] values = new object[ps.Length];
                bool callable = true;
                for (int i = 0; i < ps.Length; i++)
                {
                    if (ps[i].HasDefaultValue) values[i] = ps[i].DefaultValue;
                    else callable = false;
                }
                if (!callable) continue;
                object result = m.Invoke(target, values);
                IEnumerator routine = result as IEnumerator;
                MonoBehaviour mb = target as MonoBehaviour;
                if (routine != null && mb != null) mb.StartCoroutine(routine);
                Engine.RunFrame();
                return;
            }
        }
        throw new ArgumentException(found.GetType().Name + " has no method " + methodName + " callable without arguments");
    }

    /// <summary>A touch that drags the object of the first active component and lets it go over the
    /// object of the second, or over nothing (NGUI's drag events a frame apart, the object under the touch when it
    /// ends); then one frame.</summary>
    public static void Drag(string component, string target)
    {
        GameObject dragged = Find(component).gameObject;
        UICamera.hoveredObject = target == null ? null : Find(target).gameObject;
        UICamera.Notify(dragged, "OnDragStart", null);
        Engine.RunFrame();
        UICamera.Notify(dragged, "OnDrag", Vector2.zero);
        Engine.RunFrame();
        UICamera.Notify(dragged, "OnDragEnd", null);
        UICamera.hoveredObject = null;
        Engine.RunFrame();
    }

    /// <summary>Text typed into the UIInput held in that field of the active component (a.b: field b of
    /// its field a, a group of the screen's widgets); then one frame.</summary>
    public static void Type(string component, string fieldName, string text)
    {
        Component target = Find(component);
        object input = target;
        foreach (string field in fieldName.Split('.')) input = GetMember(input, field);
        if (input == null) throw new ArgumentException(target.GetType().Name + "." + fieldName + " holds nothing");
        PropertyInfo value = input.GetType().GetProperty("value", BindingFlags.Instance | BindingFlags.Public);
        if (value == null) throw new ArgumentException(target.GetType().Name + "." + fieldName + " is no UIInput");
        value.SetValue(input, text);
        Engine.RunFrame();
    }

    /// <summary>The active instance of the game's component of that class name (the newest one); "Name#n" is
    /// the n-th active one, counted from 1 in the order the screen lists them (a row of a list, a tab).</summary>
    public static Component Find(string name)
    {
        int nth = 0, count = 0;
        int mark = name.LastIndexOf('#');
        if (mark > 0 && int.TryParse(name.Substring(mark + 1), out nth)) name = name.Substring(0, mark);
        Component found = null;
        foreach (GameObject go in Engine.gameObjects)
        {
            if (!go.activeInHierarchy) continue;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c.GetType().Name != name && c.GetType().FullName != name) continue;
                found = c;
                if (++count == nth) return c;
            }
        }
        if (found == null || nth > 0) throw new ArgumentException("no active " + name + (nth > 0 ? " #" + nth : ""));
        return found;
    }

    /// <summary>The value of a field or property of the target, by name (private ones too).</summary>
    public static object GetMember(object target, string name)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(target);
            PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
            if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(target);
        }
        throw new ArgumentException(target.GetType().Name + " has no field " + name);
    }

    private static void SetMember(object target, string name, object value)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null)
            {
                f.SetValue(target, value);
                return;
            }
            PropertyInfo p = t.GetProperty(name, Members | BindingFlags.DeclaredOnly);
            if (p != null && p.CanWrite)
            {
                p.SetValue(target, value);
                return;
            }
        }
        Debug.LogWarning(target.GetType().Name + " has no member " + name + " to set");
    }

    // The screen

    /// <summary>A screen by its class's name, or a popup (its object carries a GUIDepthObject).</summary>
    private static bool IsScreen(MonoBehaviour b)
    {
        System.Type t = b.GetType();
        if (t.Assembly == typeof(GameObject).Assembly || t == typeof(Rs2.GUIDepthObject)) return false;
        string n = t.Name;
        bool game = t.Namespace != null && t.Namespace.StartsWith("Rs2");
        return n.StartsWith("Dialog") || n.StartsWith("Popup") || (n.StartsWith("UI") && game)
            || n.EndsWith("Controller") || n.EndsWith("Popup") || n.EndsWith("Dialog") || (n.EndsWith("Menu") && game)
            || game && b.GetComponent<Rs2.GUIDepthObject>() != null;
    }

    /// <summary>The open screens and, once each, the texts of the active labels under them.</summary>
    public static string Screens()
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendLine("== frame " + Time.frameCount + ", scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        HashSet<Component> printed = new HashSet<Component>();
        foreach (GameObject go in Engine.gameObjects)
        {
            if (!go.activeInHierarchy) continue;
            foreach (MonoBehaviour screen in go.GetComponents<MonoBehaviour>())
            {
                if (!screen.enabled || !IsScreen(screen)) continue;
                // A screen shows its labels not shown yet; one without any (a manager) is left out, but
                // for a scene's controller and a popup.
                StringBuilder labels = new StringBuilder();
                foreach (UILabel label in go.GetComponentsInChildren<UILabel>())
                {
                    if (!printed.Add(label) || string.IsNullOrEmpty(label.text)) continue;
                    labels.AppendLine("  " + label.name + ": " + label.text.Replace("\n", "\\n"));
                }
                if (labels.Length == 0 && !screen.GetType().Name.EndsWith("SceneController") && go.GetComponent<Rs2.GUIDepthObject>() == null) continue;
                sb.AppendLine("[" + screen.GetType().Name + "] " + go.name);
                sb.Append(labels);
            }
        }
        return sb.ToString();
    }

    public static void PrintScreens()
    {
        Console.Write(Screens());
    }
}
