// Stand-in for the Unity engine's object copying and serialized fields: Instantiate copies a
// GameObject tree (serialized fields of the game's components, references into the tree pointed at
// the copies), and the inspector fields that no prefab or scene file fills here get blank objects.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private const int MaxFillDepth = 4;

        private static readonly Assembly s_Engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, List<FieldInfo>> s_Fields = new Dictionary<Type, List<FieldInfo>>();

        public static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject go = original as GameObject;
            Component comp = original as Component;
            if (go != null || comp != null)
            {
                Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
                GameObject source = go ?? comp.gameObject;
                GameObject clone = CloneGameObject(source, parent, worldSpace, position, rotation, map);
                return go != null ? clone : map[comp];
            }
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance), 0);
            copy.name = original.name + "(Clone)";
            if (copy is ScriptableObject) ScriptableObject.Created((ScriptableObject)copy);
            return copy;
        }

        private static GameObject CloneGameObject(GameObject source, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation, Dictionary<Object, Object> map)
        {
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.m_ActiveSelf = false;
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map, 0);
            }
            Transform t = clone.transform;
            if (source.transform.parent != null && parent == null && position == null)
            {
                t.localPosition = source.transform.position;
                t.localRotation = source.transform.rotation;
            }
            if (parent != null) t.SetParent(parent, worldSpace);
            if (position != null) t.position = position.Value;
            if (rotation != null) t.rotation = rotation.Value;
            FillInspectorFields(clone);
            if (source.m_ActiveSelf) clone.SetActive(true);
            return clone;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, false);
            clone.m_ActiveSelf = source.m_ActiveSelf;
            clone.layer = source.layer;
            clone.tag = source.tag;
            clone.isStatic = source.isStatic;
            map[source] = clone;
            Transform st = source.transform;
            Transform ct = clone.transform;
            map[st] = ct;
            ct.localPosition = st.localPosition;
            ct.localRotation = st.localRotation;
            ct.localScale = st.localScale;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = clone;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                clone.m_Components.Add(cc);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (Transform child in st.m_Children)
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cchild = CloneTree(child.m_GameObject, map, pairs);
                cchild.transform.m_Parent = ct;
                ct.m_Children.Add(cchild.transform);
            }
            return clone;
        }

        // Fields

        private static bool IsEngineBase(Type t)
        {
            return t == null || t == typeof(object) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
                || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
        }

        /// <summary>The fields Instantiate copies: the fields of serializable types of the engine's own
        /// types, and the serialized fields (public or [SerializeField], of a serializable type) of the
        /// others.</summary>
        private static List<FieldInfo> FieldsOf(Type type)
        {
            lock (s_Fields)
            {
                List<FieldInfo> list;
                if (s_Fields.TryGetValue(type, out list)) return list;
                list = new List<FieldInfo>();
                for (Type t = type; !IsEngineBase(t); t = t.BaseType)
                {
                    bool engine = t.Assembly == s_Engine;
                    foreach (FieldInfo f in t.GetFields(Declared))
                    {
                        if (f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                        if (engine ? !f.IsStatic && IsSerializableType(f.FieldType) : IsSerialized(f)) list.Add(f);
                    }
                }
                s_Fields[type] = list;
                return list;
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == s_Engine) return !typeof(Delegate).IsAssignableFrom(t) && !t.IsInterface;
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return (t.Attributes & TypeAttributes.Serializable) != 0;
        }

        private static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in FieldsOf(src.GetType()))
            {
                f.SetValue(dst, CloneValue(f.GetValue(src), map, depth));
            }
        }

        private static object CloneValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            Object o = value as Object;
            // A reference to a destroyed object stays a missing reference.
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 8) return value;
            Array arr = value as Array;
            if (arr != null)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CloneValue(arr.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value)
                {
                    list.Add(CloneValue(item, map, depth + 1));
                }
                return list;
            }
            if (!IsSerializableType(t) || t.IsValueType && t.Assembly == s_Engine) return value;
            object clone;
            try
            {
                clone = Activator.CreateInstance(t, true);
            }
            catch (Exception)
            {
                return value;
            }
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        // Inspector fields that nothing fills here

        /// <summary>Fills the null inspector fields of the game's components in the tree, as a prefab
        /// or scene file would have: a blank child object carrying the field's component (a separate
        /// blank prefab for fields named ...prefab...), "" for strings, empty arrays and lists, and new
        /// objects of serializable classes; the fields of the serializable classes and structs that
        /// fields hold are filled by the same rules.</summary>
        internal static void FillInspectorFields(GameObject root)
        {
            List<Component> comps = new List<Component>();
            foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
            {
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (c is MonoBehaviour) comps.Add(c);
                }
            }
            foreach (Component c in comps)
            {
                Fill(c, c.gameObject, 0, new List<Type> { c.GetType() });
            }
        }

        /// <summary>What the engine's serializer gives a new component (AddComponent) before its
        /// Awake: "" for strings, empty arrays and lists, new objects of serializable classes; object
        /// references stay null.</summary>
        internal static void FillDataFields(Component c)
        {
            Fill(c, null, 0, new List<Type> { c.GetType() });
        }

        /// <summary>Fills the null serialized fields of target; with no owner, only the fields that
        /// hold no object reference.</summary>
        private static void Fill(object target, GameObject owner, int depth, List<Type> path)
        {
            for (Type t = target.GetType(); !IsEngineBase(t) && t.Assembly != s_Engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Declared))
                {
                    // A field hidden from the inspector holds nothing that a file could give it.
                    if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), true)) continue;
                    object current = f.GetValue(target);
                    if (current == null)
                    {
                        object value = Blank(f, owner, depth, path);
                        if (value != null) f.SetValue(target, value);
                    }
                    else if (IsDataObject(f.FieldType) && depth < MaxFillDepth && !path.Contains(f.FieldType))
                    {
                        // The fields of a serializable class or struct held in the field follow the
                        // same rules (a struct is filled in its boxed copy and stored back).
                        path.Add(f.FieldType);
                        Fill(current, owner, depth + 1, path);
                        path.RemoveAt(path.Count - 1);
                        if (f.FieldType.IsValueType) f.SetValue(target, current);
                    }
                }
            }
        }

        /// <summary>A serializable class or struct of the game (not an engine type, asset, text,
        /// array or list): its fields are serialized inline.</summary>
        private static bool IsDataObject(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsArray || t.Assembly == s_Engine) return false;
            if (typeof(Object).IsAssignableFrom(t) || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
            return IsSerializableType(t);
        }

        private static object Blank(FieldInfo f, GameObject owner, int depth, List<Type> path)
        {
            Type ft = f.FieldType;
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(ft);
            bool isPrefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            if (owner == null && (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))) return null;
            if (ft == typeof(GameObject))
            {
                return NewObject(FieldObjectName(f), owner, isPrefab);
            }
            if (typeof(Component).IsAssignableFrom(ft))
            {
                if (ft.IsAbstract || ft.IsGenericTypeDefinition || depth >= MaxFillDepth || path.Contains(ft) || IsSingleton(ft)) return null;
                GameObject go = NewObject(FieldObjectName(f), owner, isPrefab);
                Component c = Engine.AddComponent(go, ft);
                if (c != null && c is MonoBehaviour)
                {
                    path.Add(ft);
                    Fill(c, go, depth + 1, path);
                    path.RemoveAt(path.Count - 1);
                }
                return c;
            }
            if (typeof(Object).IsAssignableFrom(ft) || ft.IsValueType || depth >= MaxFillDepth || path.Contains(ft)) return null;
            if (ft.Assembly == s_Engine && ft.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(ft);
            if (ft.Assembly == s_Engine) return null;
            object obj;
            try
            {
                obj = Activator.CreateInstance(ft, true);
            }
            catch (Exception)
            {
                return null;
            }
            path.Add(ft);
            Fill(obj, owner, depth + 1, path);
            path.RemoveAt(path.Count - 1);
            return obj;
        }

        private static string FieldObjectName(FieldInfo f)
        {
            string n = f.Name;
            if (n.StartsWith("m_")) n = n.Substring(2);
            return n.TrimStart('_');
        }

        internal static GameObject NewObject(string name, GameObject owner, bool separatePrefab)
        {
            if (separatePrefab) return new GameObject(name, true);
            GameObject go = new GameObject(name, owner.m_IsAsset);
            go.m_SceneHandle = owner.m_SceneHandle;
            go.transform.m_Parent = owner.transform;
            owner.transform.m_Children.Add(go.transform);
            go.layer = owner.layer;
            return go;
        }

        /// <summary>A class X deriving from a generic base of X (MonoSingleton&lt;X&gt; and the like) is
        /// one instance for the whole game, never a part of a prefab.</summary>
        private static bool IsSingleton(Type t)
        {
            for (Type b = t.BaseType; b != null; b = b.BaseType)
            {
                if (!b.IsGenericType) continue;
                foreach (Type arg in b.GetGenericArguments())
                {
                    if (arg.IsAssignableFrom(t)) return true;
                }
            }
            return false;
        }
    }
}
