// Stand-in for the Unity engine's animation types: Animation, AnimationState, AnimationClip,
// Animator and its state info hold what is set on them; clips advance no poses.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8,
    }

    public class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
    }

    public class Avatar : Object
    {
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; set; }
        public float weight { get; set; }
    }

    public class AnimationClip : Object
    {
        private readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();

        public AnimationEvent[] events
        {
            get { return m_Events.ToArray(); }
        }

        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
        }

        public float length { get; set; }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float normalizedTime { get; set; }
        public float speed { get; set; } = 1f;
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public int layer { get; set; }

        public float length
        {
            get { return clip == null ? 0f : clip.length; }
        }
    }

    /// <summary>The legacy animation component: clips by name; a played clip counts as playing
    /// until its length has passed (game time), and its events send their function to the object
    /// once their time has passed.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        private readonly List<AnimationState> m_States = new List<AnimationState>();
        private readonly Dictionary<string, float> m_PlayingUntil = new Dictionary<string, float>();
        private readonly List<KeyValuePair<float, AnimationEvent>> m_PendingEvents = new List<KeyValuePair<float, AnimationEvent>>();
        private static readonly List<Animation> s_WithEvents = new List<Animation>();

        public void AddClip(AnimationClip clip, string newName)
        {
            m_States.RemoveAll(s => s.name == newName);
            m_States.Add(new AnimationState(newName, clip));
        }

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState s in m_States)
                {
                    if (s.name == name) return s;
                }
                return null;
            }
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState s = this[name];
            return s == null ? null : s.clip;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState s = this[animation];
            if (s == null && clip != null && clip.name == animation)
            {
                s = new AnimationState(animation, clip);
                m_States.Add(s);
            }
            if (s == null) return false;
            s.enabled = true;
            s.time = 0f;
            m_PlayingUntil[animation] = Time.time + (s.wrapMode == WrapMode.Loop || wrapMode == WrapMode.Loop ? float.PositiveInfinity : s.length / Math.Max(s.speed, 0.0001f));
            m_PendingEvents.RemoveAll(e => Array.IndexOf(s.clip.events, e.Value) >= 0);
            foreach (AnimationEvent e in s.clip.events)
            {
                m_PendingEvents.Add(new KeyValuePair<float, AnimationEvent>(Time.time + e.time / Math.Max(s.speed, 0.0001f), e));
            }
            if (m_PendingEvents.Count > 0 && !s_WithEvents.Contains(this)) s_WithEvents.Add(this);
            return true;
        }

        /// <summary>Each frame: the events whose time has passed call their function on the object.</summary>
        internal static void FireEvents()
        {
            foreach (Animation a in s_WithEvents.ToArray())
            {
                if (a.m_Destroyed || a.m_PendingEvents.Count == 0)
                {
                    s_WithEvents.Remove(a);
                    continue;
                }
                if (!a.isActiveAndEnabled) continue;
                foreach (KeyValuePair<float, AnimationEvent> e in a.m_PendingEvents.ToArray())
                {
                    if (e.Key > Time.time || !a.m_PendingEvents.Remove(e)) continue;
                    a.SendMessage(e.Value.functionName, SendMessageOptions.DontRequireReceiver);
                }
            }
        }

        public void CrossFade(string animation)
        {
            Play(animation);
        }

        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        public void Stop()
        {
            m_PlayingUntil.Clear();
            m_PendingEvents.Clear();
            foreach (AnimationState s in m_States) s.enabled = false;
        }

        public void Stop(string name)
        {
            m_PlayingUntil.Remove(name);
            AnimationState s = this[name];
            if (s != null) s.enabled = false;
            if (s != null && s.clip != null) m_PendingEvents.RemoveAll(e => Array.IndexOf(s.clip.events, e.Value) >= 0);
        }

        public void Sample()
        {
        }

        public void Rewind()
        {
            foreach (AnimationState s in m_States) s.time = 0f;
        }

        public void Rewind(string name)
        {
            AnimationState s = this[name];
            if (s != null) s.time = 0f;
        }

        public bool isPlaying
        {
            get
            {
                foreach (KeyValuePair<string, float> p in m_PlayingUntil)
                {
                    if (Time.time < p.Value) return true;
                }
                return false;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_States.ToArray().GetEnumerator();
        }
    }

    public struct AnimatorStateInfo
    {
        internal int m_Hash;
        internal float m_NormalizedTime;

        public int tagHash { get { return 0; } }
        public float length { get { return 0f; } }
        public int shortNameHash { get { return m_Hash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public bool loop { get { return false; } }
    }

    /// <summary>Holds the parameters and the state last played per layer; no state machine runs.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        private readonly Dictionary<int, int> m_LayerStates = new Dictionary<int, int>();

        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Vector3 rootPosition { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public int layerCount { get { return 1; } }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_LayerWeights[layerIndex] = weight;
        }

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new AnimatorClipInfo[0];
        }
        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            unchecked
            {
                int h = (int)2166136261;
                foreach (char c in name ?? "") h = (h ^ c) * 16777619;
                return h;
            }
        }

        private T Get<T>(int id)
        {
            object v;
            return m_Parameters.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        public void SetBool(string name, bool value) { m_Parameters[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { m_Parameters[id] = value; }
        public bool GetBool(string name) { return Get<bool>(StringToHash(name)); }
        public bool GetBool(int id) { return Get<bool>(id); }
        public void SetFloat(string name, float value) { m_Parameters[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { m_Parameters[id] = value; }
        public float GetFloat(string name) { return Get<float>(StringToHash(name)); }
        public float GetFloat(int id) { return Get<float>(id); }
        public void SetInteger(string name, int value) { m_Parameters[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { m_Parameters[id] = value; }
        public void SetTrigger(string name) { m_Parameters[StringToHash(name)] = true; }
        public void SetTrigger(int id) { m_Parameters[id] = true; }
        public void ResetTrigger(string name) { m_Parameters.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Parameters.Remove(id); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            m_LayerStates[Math.Max(layer, 0)] = stateNameHash;
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }

        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateNameHash, layer, normalizedTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            int hash;
            m_LayerStates.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { m_Hash = hash, m_NormalizedTime = 1f };
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        public void Update(float deltaTime)
        {
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
