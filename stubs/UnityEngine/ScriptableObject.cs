// Stand-in for the Unity engine's ScriptableObject: a data object made with CreateInstance (Awake
// and OnEnable called as Unity does).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Created(so);
            return so;
        }

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        internal static void Created(ScriptableObject so)
        {
            Messages.Call(so, Messages.Find(so.GetType(), "Awake", 0));
            Messages.Call(so, Messages.Find(so.GetType(), "OnEnable", 0));
        }
    }
}
