// Stand-in for the Unity engine's message calls: finds the game's Awake/Start/Update/... methods
// (public or private, also in base classes) by reflection, cached per type, and calls them.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class MessageSet
    {
        public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit;
    }

    internal static class Messages
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static readonly Dictionary<Type, MessageSet> s_Sets = new Dictionary<Type, MessageSet>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Named = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_AllNamed = new Dictionary<(Type, string), MethodInfo[]>();

        public static MessageSet Of(Type type)
        {
            lock (s_Sets)
            {
                MessageSet set;
                if (s_Sets.TryGetValue(type, out set)) return set;
                set = new MessageSet();
                set.Awake = Find(type, "Awake", 0);
                set.OnEnable = Find(type, "OnEnable", 0);
                set.Start = Find(type, "Start", 0);
                set.Update = Find(type, "Update", 0);
                set.LateUpdate = Find(type, "LateUpdate", 0);
                set.OnDisable = Find(type, "OnDisable", 0);
                set.OnDestroy = Find(type, "OnDestroy", 0);
                set.OnApplicationQuit = Find(type, "OnApplicationQuit", 0);
                s_Sets[type] = set;
                return set;
            }
        }

        /// <summary>The most derived instance method of that name with that many parameters.</summary>
        public static MethodInfo Find(Type type, string name, int parameterCount)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == parameterCount) return m;
                }
            }
            return null;
        }

        /// <summary>A method callable by name with no arguments (also one whose parameters all have defaults).</summary>
        public static MethodInfo FindNamed(Type type, string name)
        {
            lock (s_Named)
            {
                MethodInfo found;
                if (s_Named.TryGetValue((type, name), out found)) return found;
                found = null;
                foreach (MethodInfo m in AllNamed(type, name))
                {
                    if (AllOptional(m, 0))
                    {
                        found = m;
                        break;
                    }
                }
                s_Named[(type, name)] = found;
                return found;
            }
        }

        private static MethodInfo[] AllNamed(Type type, string name)
        {
            MethodInfo[] all;
            if (s_AllNamed.TryGetValue((type, name), out all)) return all;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition) list.Add(m);
                }
            }
            all = list.ToArray();
            s_AllNamed[(type, name)] = all;
            return all;
        }

        private static bool AllOptional(MethodInfo m, int from)
        {
            ParameterInfo[] ps = m.GetParameters();
            for (int i = from; i < ps.Length; i++)
            {
                if (!ps[i].IsOptional) return false;
            }
            return true;
        }

        /// <summary>Arguments for calling m with the given leading arguments and the defaults of the rest.</summary>
        public static object[] Arguments(MethodInfo m, params object[] leading)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                args[i] = i < leading.Length ? leading[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : Type.Missing);
            }
            return args;
        }

        public static object Call(object target, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        /// <summary>Calls the method of that name on every MonoBehaviour of the object: with value as
        /// its argument when it takes one, else with none.</summary>
        public static bool Send(GameObject go, string methodName, object value)
        {
            bool received = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                MethodInfo target = null;
                object[] args = null;
                foreach (MethodInfo m in AllNamed(mb.GetType(), methodName))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length >= 1 && AllOptional(m, 1) && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        target = m;
                        args = Arguments(m, value);
                        break;
                    }
                    if (AllOptional(m, 0) && target == null)
                    {
                        target = m;
                        args = Arguments(m);
                    }
                }
                if (target == null) continue;
                received = true;
                Call(mb, target, args);
            }
            return received;
        }
    }
}
