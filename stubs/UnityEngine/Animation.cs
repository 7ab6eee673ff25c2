// Stand-in for the Unity engine's animation types: Animation, AnimationState, AnimationClip, and the
// Animator, which runs the state machine of its controller (states played for their clip's length,
// transitions on its parameters, the clips' events sent to its object); clips advance no poses.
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
        public int intParameter { get; set; }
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

    /// <summary>A controller asset: its states (the first is the default one) and the transitions
    /// between them.</summary>
    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorControllerState> states = new List<AnimatorControllerState>();
        public List<AnimatorStateTransition> transitions = new List<AnimatorStateTransition>();

        public AnimationClip[] animationClips
        {
            get { return states.ConvertAll(s => s.clip).FindAll(c => c != null).ToArray(); }
        }
    }

    /// <summary>A state of a controller: its clip (length, events, loop), its tag and the behaviours
    /// told when it is entered.</summary>
    public sealed class AnimatorControllerState
    {
        public string name = "";
        public string tag = "";
        public AnimationClip clip;
        public float speed = 1f;
        public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
    }

    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6,
        NotEqual = 7,
    }

    public struct AnimatorCondition
    {
        public AnimatorConditionMode mode;
        public string parameter;
        public float threshold;
    }

    /// <summary>A transition from a state (from any state when from is null) to another, taken when its
    /// conditions hold and, with an exit time, once the source state's clip has played to its end.</summary>
    public sealed class AnimatorStateTransition
    {
        public string from;
        public string to = "";
        public bool hasExitTime;
        public AnimatorCondition[] conditions = new AnimatorCondition[0];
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

        // The state's time at the game time m_Since; while the state plays it runs on at its speed.
        private float m_Time;
        private float m_Since;
        private float m_Speed = 1f;
        private bool m_Enabled;

        public bool enabled
        {
            get { return m_Enabled; }
            set { time = time; m_Enabled = value; }
        }

        public float time
        {
            get { return m_Enabled ? m_Time + (Time.time - m_Since) * m_Speed : m_Time; }
            set { m_Time = value; m_Since = Time.time; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { time = time; m_Speed = value; }
        }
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

        /// <summary>
        /// Plays at once; Unity fades the clip in over a default length.
        /// </summary>
        public void CrossFade(string animation)
        {
            Play(animation);
        }

        /// <summary>
        /// Plays at once, ignoring fadeLength; Unity fades the clip in over that time.
        /// </summary>
        public void CrossFade(string animation, float fadeLength)
        {
            Play(animation);
        }

        /// <summary>
        /// Stops without rewinding here; Unity's Stop also rewinds the states to their start.
        /// </summary>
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

        /// <summary>
        /// Does nothing here, since no poses are sampled; Unity applies each clip's current state
        /// to the object.
        /// </summary>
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
        internal int m_TagHash;
        internal float m_Length;
        internal float m_NormalizedTime;
        internal bool m_Loop;

        public int tagHash { get { return m_TagHash; } }
        public float length { get { return m_Length; } }
        public int shortNameHash { get { return m_Hash; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public bool loop { get { return m_Loop; } }
    }

    /// <summary>Holds the parameters; with a controller, its base layer plays the controller's states:
    /// each frame the current state's time advances, the events of its clip whose time has passed are
    /// sent to the object, and the first transition whose conditions hold is taken (any-state ones
    /// first; the triggers it tests are used up). Without one, it holds the state last played per
    /// layer.</summary>
    public class Animator : Behaviour
    {
        private static readonly List<Animator> s_Animators = new List<Animator>();

        private readonly Dictionary<int, object> m_Parameters = new Dictionary<int, object>();
        private readonly HashSet<int> m_Triggers = new HashSet<int>();
        private readonly Dictionary<int, int> m_LayerStates = new Dictionary<int, int>();

        private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();

        [NonSerialized] private RuntimeAnimatorController m_Controller;
        [NonSerialized] private AnimatorControllerState m_State;
        [NonSerialized] private float m_Time;

        public Animator()
        {
            lock (s_Animators) s_Animators.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        /// <summary>
        /// Always zero here; Unity gives the root motion of the last evaluated frame.
        /// </summary>
        public Vector3 deltaPosition { get { return Vector3.zero; } }
        public Vector3 rootPosition { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rootRotation { get { return transform.rotation; } set { transform.rotation = value; } }
        /// <summary>
        /// Always 1 here; Unity counts the layers of the controller.
        /// </summary>
        public int layerCount { get { return 1; } }

        public void SetLayerWeight(int layerIndex, float weight)
        {
            m_LayerWeights[layerIndex] = weight;
        }

        /// <summary>
        /// Does nothing here; Unity sets the weights of the look-at IK.
        /// </summary>
        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (layerIndex != 0 || CurrentState() == null || m_State.clip == null) return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { clip = m_State.clip, weight = 1f } };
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
        public int GetInteger(string name) { return Get<int>(StringToHash(name)); }
        public int GetInteger(int id) { return Get<int>(id); }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { m_Parameters[id] = true; m_Triggers.Add(id); }
        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Parameters.Remove(id); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // Only the base layer plays states here, and higher layers only record the hash; Unity
            // plays them on the controller's layers.
            AnimatorControllerState state = layer > 0 || CurrentState() == null ? null : runtimeAnimatorController.states.Find(s => StringToHash(s.name) == stateNameHash);
            if (state == null)
            {
                m_LayerStates[Math.Max(layer, 0)] = stateNameHash;
                return;
            }
            Enter(state);
            if (!float.IsInfinity(normalizedTime)) m_Time = normalizedTime * Length(state);
        }

        /// <summary>
        /// Switches at once here, ignoring transitionDuration; Unity blends into the state over
        /// that time.
        /// </summary>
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
            if (layerIndex == 0 && CurrentState() != null)
            {
                float length = Length(m_State);
                return new AnimatorStateInfo
                {
                    m_Hash = StringToHash(m_State.name),
                    m_TagHash = StringToHash(m_State.tag),
                    m_Length = length,
                    m_NormalizedTime = Math.Max(m_Time, 0f) / length,
                    m_Loop = IsLoop(m_State),
                };
            }
            // Without a controller the normalized time is always 1 here, as though the state had
            // ended; Unity reports the time played.
            int hash;
            m_LayerStates.TryGetValue(layerIndex, out hash);
            return new AnimatorStateInfo { m_Hash = hash, m_NormalizedTime = 1f };
        }

        /// <summary>
        /// Always an empty info here; Unity describes the state a transition is heading to.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo();
        }

        /// <summary>
        /// Always false, as no transition here blends over time; Unity is true while one is in
        /// progress.
        /// </summary>
        public bool IsInTransition(int layerIndex)
        {
            return false;
        }

        /// <summary>Advances the state machine by deltaTime (scaled by speed).</summary>
        public void Update(float deltaTime)
        {
            AnimatorControllerState state = CurrentState();
            if (state == null) return;
            float from = m_Time;
            m_Time += deltaTime * speed * state.speed;
            FireEvents(state, from, m_Time);
            if (m_State == state) Transit(from);
        }

        /// <summary>Each frame: every active animator plays on by the frame's time.</summary>
        internal static void UpdateAll()
        {
            foreach (Animator a in Engine.Undestroyed(s_Animators))
            {
                if (a.isActiveAndEnabled && !a.m_Destroyed) a.Update(Time.deltaTime);
            }
        }

        /// <summary>The state played, once there is a controller with states (its first state when it
        /// was set).</summary>
        private AnimatorControllerState CurrentState()
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null || controller.states.Count == 0) return null;
            if (m_Controller != controller || m_State == null)
            {
                m_Controller = controller;
                Enter(controller.states[0]);
            }
            return m_State;
        }

        private void Enter(AnimatorControllerState state)
        {
            m_State = state;
            // Slightly before 0, so that the events at the clip's start fire on the next update.
            m_Time = -1e-6f;
            foreach (StateMachineBehaviour b in state.behaviours)
            {
                b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
            }
        }

        private static float Length(AnimatorControllerState state)
        {
            return state.clip != null && state.clip.length > 0f ? state.clip.length : 1f;
        }

        private static bool IsLoop(AnimatorControllerState state)
        {
            return state.clip != null && state.clip.wrapMode == WrapMode.Loop;
        }

        /// <summary>Sends the events of the clip whose time lies in (from, to] (for a looping clip, in
        /// each cycle passed) to the object, while the state stays.</summary>
        private void FireEvents(AnimatorControllerState state, float from, float to)
        {
            if (state.clip == null || state.clip.events.Length == 0) return;
            float length = Length(state);
            bool loop = IsLoop(state);
            int firstCycle = loop ? (int)Math.Floor(from / length) : 0;
            int lastCycle = loop ? (int)Math.Floor(to / length) : 0;
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent e in state.clip.events)
                {
                    float t = cycle * length + e.time;
                    if (t <= from || t > to) continue;
                    object value = string.IsNullOrEmpty(e.stringParameter) ? (object)e.intParameter : e.stringParameter;
                    gameObject.SendMessage(e.functionName, value, SendMessageOptions.DontRequireReceiver);
                    if (m_State != state || m_Destroyed) return;
                }
            }
        }

        /// <summary>Takes the first transition that holds: from any state, then from the current one
        /// (one with an exit time once the clip had ended by the previous update, so that the end shows
        /// for a frame).</summary>
        private void Transit(float previousTime)
        {
            float normalizedTime = previousTime / Length(m_State);
            foreach (bool fromAny in new[] { true, false })
            {
                foreach (AnimatorStateTransition t in m_Controller.transitions)
                {
                    if (fromAny != (t.from == null) || (fromAny ? t.to == m_State.name : t.from != m_State.name)) continue;
                    if (t.hasExitTime && (normalizedTime < 1f || IsLoop(m_State))) continue;
                    if (!Holds(t.conditions)) continue;
                    AnimatorControllerState next = m_Controller.states.Find(s => s.name == t.to);
                    if (next == null) continue;
                    foreach (AnimatorCondition c in t.conditions)
                    {
                        int id = StringToHash(c.parameter);
                        if (m_Triggers.Contains(id)) m_Parameters.Remove(id);
                    }
                    Enter(next);
                    return;
                }
            }
        }

        private bool Holds(AnimatorCondition[] conditions)
        {
            foreach (AnimatorCondition c in conditions)
            {
                object v;
                m_Parameters.TryGetValue(StringToHash(c.parameter), out v);
                float number = v is bool ? 0f : Convert.ToSingle(v ?? 0f);
                bool holds;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: holds = v is bool && (bool)v; break;
                    case AnimatorConditionMode.IfNot: holds = !(v is bool && (bool)v); break;
                    case AnimatorConditionMode.Greater: holds = number > c.threshold; break;
                    case AnimatorConditionMode.Less: holds = number < c.threshold; break;
                    case AnimatorConditionMode.Equals: holds = number == c.threshold; break;
                    default: holds = number != c.threshold; break;
                }
                if (!holds) return false;
            }
            return true;
        }
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
