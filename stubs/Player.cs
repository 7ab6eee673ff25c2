// Stand-in for the Unity player (the host program) and the device: Main registers the scenes, makes
// the first scene and runs the frame loop; standard input gives the user's touches, one per line:
//   tap <Component> <method>            calls the method (no or default arguments) on the active instance
//   type <Component> <field> <text>     sets the value of the UIInput held in that field
//   wait <frames>                       runs frames
// After each line it prints the open screens and the texts of their active labels. It stops at the end
// of input or when Application.Quit was called. GAME_SERVER (e.g. http://127.0.0.1:5080) is the proxy
// that BestHTTP sends the game's requests through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Player
{
    private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
    private const int StartFrames = 90;

    public static int Main(string[] args)
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (!string.IsNullOrEmpty(server)) BestHTTP.HTTPManager.Proxy = new BestHTTP.HTTPProxy(new Uri(server));

        RegisterScenes();
        bool firstScene = true;
        Engine.sceneComponentMade += component =>
        {
            // The first scene's GameManager is the one the player starts with (not played from an editor).
            if (firstScene && component.GetType().FullName == "Rs2.GameManager") SetMember(component, "isFirst", true);
        };
        Engine.Start();
        firstScene = false;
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

    /// <summary>The scenes by the names Rs2.SceneManager loads (the values of Rs2.SceneType); build index 0
    /// is Start.</summary>
    private static void RegisterScenes()
    {
        List<string> names = new List<string> { "Start" };
        Type sceneType = Engine.FindType("Rs2.SceneType");
        if (sceneType != null)
        {
            foreach (string n in Enum.GetNames(sceneType))
            {
                if (n != "Unknown" && !names.Contains(n)) names.Add(n);
            }
        }
        foreach (string n in names)
        {
            Engine.RegisterScene(n, SceneObjects(n));
        }
    }

    private static string[] SceneObjects(string scene)
    {
        switch (scene)
        {
            case "Start":
                return new[] { "Rs2.StartSceneController", "Rs2.GameManager" };
            case "Lobby":
            case "GuildHall":
                return new[] { "Rs2.LobbySceneController", "SquareManager" };
            case "ScenarioStage":
            case "gymnasium_1":
            case "Tutorial":
                return new[] { "Rs2.ScenarioStageSceneController" };
            default:
                string controller = "Rs2." + scene + "SceneController";
                return Engine.FindType(controller) != null ? new[] { controller } : new string[0];
        }
    }

    private static void Do(string line)
    {
        string[] parts = line.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        switch (parts[0])
        {
            case "tap":
                if (parts.Length < 3) throw new ArgumentException("tap <Component> <method>");
                Tap(Find(parts[1]), parts[2]);
                Engine.RunFrame();
                break;
            case "type":
                if (parts.Length < 3) throw new ArgumentException("type <Component> <field> <text>");
                TypeText(Find(parts[1]), parts[2], parts.Length > 3 ? parts[3] : "");
                Engine.RunFrame();
                break;
            case "wait":
                Engine.RunFrames(parts.Length > 1 ? int.Parse(parts[1]) : 1);
                break;
            default:
                throw new ArgumentException("unknown command: " + parts[0]);
        }
    }

    /// <summary>The active instance of the game's component of that class name (the newest one).</summary>
    private static Component Find(string name)
    {
        Component found = null;
        foreach (GameObject go in Engine.gameObjects)
        {
            if (!go.activeInHierarchy) continue;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c.GetType().Name == name || c.GetType().FullName == name) found = c;
            }
        }
        if (found == null) throw new ArgumentException("no active " + name);
        return found;
    }

    private static void Tap(Component target, string methodName)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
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
                return;
            }
        }
        throw new ArgumentException(target.GetType().Name + " has no method " + methodName + " callable without arguments");
    }

    private static void TypeText(Component target, string fieldName, string text)
    {
        object input = GetMember(target, fieldName);
        if (input == null) throw new ArgumentException(target.GetType().Name + "." + fieldName + " holds nothing");
        PropertyInfo value = input.GetType().GetProperty("value", BindingFlags.Instance | BindingFlags.Public);
        if (value == null) throw new ArgumentException(target.GetType().Name + "." + fieldName + " is no UIInput");
        value.SetValue(input, text);
    }

    private static object GetMember(object target, string name)
    {
        for (Type t = target.GetType(); t != null; t = t.BaseType)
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
        for (Type t = target.GetType(); t != null; t = t.BaseType)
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

    private static bool IsScreen(Type t)
    {
        if (t.Assembly == typeof(GameObject).Assembly) return false;
        string n = t.Name;
        bool game = t.Namespace != null && t.Namespace.StartsWith("Rs2");
        return n.StartsWith("Dialog") || n.StartsWith("Popup") || (n.StartsWith("UI") && game)
            || n.EndsWith("Controller") || n.EndsWith("Popup") || n.EndsWith("Dialog");
    }

    /// <summary>Prints the open screens and, once each, the texts of the active labels under them.</summary>
    private static void PrintScreens()
    {
        Console.WriteLine("== frame " + Time.frameCount + ", scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        HashSet<Component> printed = new HashSet<Component>();
        foreach (GameObject go in Engine.gameObjects)
        {
            if (!go.activeInHierarchy) continue;
            foreach (MonoBehaviour screen in go.GetComponents<MonoBehaviour>())
            {
                if (!screen.enabled || !IsScreen(screen.GetType())) continue;
                Console.WriteLine("[" + screen.GetType().Name + "] " + go.name);
                foreach (Component c in go.GetComponentsInChildren<Component>())
                {
                    if (c.GetType().Name != "UILabel" || !printed.Add(c)) continue;
                    PropertyInfo text = c.GetType().GetProperty("text");
                    string value = text == null ? null : text.GetValue(c) as string;
                    if (!string.IsNullOrEmpty(value)) Console.WriteLine("  " + c.name + ": " + value.Replace("\n", "\\n"));
                }
            }
        }
    }
}
