// Stand-in for the Unity engine's MonoBehaviour: the base of the game's scripts, with coroutines
// and Invoke.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awakened;
        internal bool m_Started;
        internal bool m_EnableCalled;
        internal bool m_Ending;

        public static void print(object message)
        {
            Debug.Log(message);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = null;
            object[] args = null;
            if (value != null)
            {
                m = Messages.Find(GetType(), methodName, 1);
                if (m != null) args = new[] { value };
            }
            if (m == null)
            {
                m = Messages.FindNamed(GetType(), methodName);
                if (m != null) args = Messages.Arguments(m);
            }
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine = Messages.Call(this, m, args) as IEnumerator;
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine.Stop(this, routine);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_Done = true;
        }

        public void StopCoroutine(string methodName)
        {
            Coroutine.Stop(this, methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutine.StopAll(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time);
        }
    }
}
