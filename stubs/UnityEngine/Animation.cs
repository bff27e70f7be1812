// Stand-in for Unity's animation: AnimationClip and AnimationEvent, the legacy Animation component with its
// AnimationStates (named clips played for their length, events sent as messages at their time) and the Animator
// (the current state; no state machine). Nothing is posed: only time and events are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public SendMessageOptions messageOptions { get; set; } = SendMessageOptions.RequireReceiver;
    }

    public sealed class AnimationClip : Object
    {
        AnimationEvent[] m_Events = new AnimationEvent[0];

        /// <summary>Length in seconds. Unity computes it from the curves; here the host (asset authoring) sets it.</summary>
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        public bool legacy { get; set; }

        /// <summary>The events, ordered by time (a copy, as in Unity).</summary>
        public AnimationEvent[] events
        {
            get { return (AnimationEvent[])m_Events.Clone(); }
            set { m_Events = (value ?? new AnimationEvent[0]).OrderBy(e => e.time).ToArray(); }
        }

        public void AddEvent(AnimationEvent evt) { events = m_Events.Concat(new[] { evt }).ToArray(); }

        internal AnimationEvent[] EventsByTime { get { return m_Events; } }
    }

    /// <summary>One clip's playback on an Animation (or an Animator state): time, speed, wrap mode, and its events.</summary>
    public sealed class AnimationState
    {
        readonly Behaviour m_Owner;
        float m_Time, m_Speed = 1f;
        bool m_Enabled, m_Fresh, m_Backward;
        internal int m_Gen;

        internal AnimationState(Behaviour owner, AnimationClip clip, string name)
        {
            m_Owner = owner;
            this.clip = clip;
            this.name = name;
            wrapMode = clip.wrapMode;
        }

        public string name { get; set; }
        public AnimationClip clip { get; internal set; }
        public float length { get { return clip.length; } }
        public WrapMode wrapMode { get; set; }
        public float weight { get; set; }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float time { get { return m_Time; } set { m_Time = value; m_Fresh = true; m_Gen++; } }
        public float normalizedTime { get { return length > 0f ? m_Time / length : 0f; } set { time = value * length; } }

        /// <summary>Whether the state plays; setting it keeps the time.</summary>
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; m_Gen++; } }

        internal void Begin(float from)
        {
            m_Backward = false;
            m_Enabled = true;
            weight = 1f;
            time = from;
        }

        internal void End()
        {
            m_Enabled = false;
            time = 0f;
        }

        /// <summary>
        /// Advances by dt × speed and sends each event whose time is crossed (an event at the start time only when
        /// the state was just started, rewound or moved). Stops early if an event restarts, stops or deactivates it.
        /// </summary>
        internal void Step(float dt)
        {
            float d = dt * m_Speed * (m_Backward ? -1f : 1f);
            int gen = m_Gen;
            for (int pass = 0; pass < 100; pass++)
            {
                float len = length;
                float target = m_Time + d;
                bool forward = d >= 0f;
                float edge = forward ? len : 0f;
                bool ends = d != 0f && (forward ? target >= len : target <= 0f);
                float reached = ends ? edge : target;
                bool fresh = m_Fresh;
                m_Fresh = false;
                if (!(forward ? Fire(m_Time, reached, fresh, true, true, gen) : Fire(reached, m_Time, true, fresh, false, gen)))
                    return;
                if (!ends)
                {
                    m_Time = target;
                    return;
                }
                var mode = wrapMode;
                if (len > 0f && mode == WrapMode.Loop)
                {
                    d = target - edge;
                    m_Time = forward ? 0f : len;
                    m_Fresh = true;
                    if (d == 0f) return;
                }
                else if (len > 0f && mode == WrapMode.PingPong)
                {
                    d = edge - target;
                    m_Time = edge;
                    m_Backward = !m_Backward;
                    if (d == 0f) return;
                }
                else if (mode == WrapMode.ClampForever)
                {
                    m_Time = edge;
                    return;
                }
                else
                {
                    End();
                    return;
                }
            }
        }

        bool Fire(float lo, float hi, bool withLo, bool withHi, bool ascending, int gen)
        {
            var evs = clip.EventsByTime;
            for (int n = 0; n < evs.Length; n++)
            {
                var e = evs[ascending ? n : evs.Length - 1 - n];
                if (!(e.time > lo || withLo && e.time == lo) || !(e.time < hi || withHi && e.time == hi)) continue;
                if (!m_Owner.isActiveAndEnabled) return false;
                if (!Messages.Send(m_Owner.gameObject, e.functionName, Argument(m_Owner.gameObject, e)) && e.messageOptions == SendMessageOptions.RequireReceiver)
                    Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
                if (m_Gen != gen || !m_Enabled || !m_Owner.isActiveAndEnabled) return false;
            }
            return true;
        }

        /// <summary>The event's parameter that the receiving method takes, chosen by that method's parameter type.</summary>
        static object Argument(GameObject go, AnimationEvent e)
        {
            foreach (var c in go.GetComponents<MonoBehaviour>())
                for (var t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != e.functionName || m.GetParameters().Length != 1) continue;
                        var p = m.GetParameters()[0].ParameterType;
                        if (p == typeof(string)) return e.stringParameter;
                        if (p == typeof(float)) return e.floatParameter;
                        if (p == typeof(int)) return e.intParameter;
                        if (p == typeof(AnimationEvent)) return e;
                        if (typeof(Object).IsAssignableFrom(p)) return e.objectReferenceParameter;
                    }
            return null;
        }
    }

    /// <summary>Legacy Animation: named states over clips, one playing at a time (all on one layer).</summary>
    public class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_Clip;
        List<AnimationClip> m_Clips = new List<AnimationClip>();
        List<string> m_Names = new List<string>();
        [NonSerialized] List<AnimationState> m_States = new List<AnimationState>();

        /// <summary>The default clip; like the inspector, setting it also adds it to the clips.</summary>
        public AnimationClip clip
        {
            get { return m_Clip; }
            set
            {
                m_Clip = value;
                if (value != null && !m_Clips.Contains(value)) AddClip(value, value.name);
            }
        }

        /// <summary>States are runtime data: a copy made by Instantiate builds its own from the clip list.</summary>
        List<AnimationState> States
        {
            get
            {
                for (int i = m_States.Count; i < m_Clips.Count; i++) m_States.Add(new AnimationState(this, m_Clips[i], m_Names[i]));
                return m_States;
            }
        }

        public AnimationState this[string name] { get { return States.FirstOrDefault(s => s.name == name); } }

        public void AddClip(AnimationClip clip, string newName)
        {
            int i = m_Names.IndexOf(newName);
            if (i < 0)
            {
                m_Clips.Add(clip);
                m_Names.Add(newName);
                return;
            }
            var state = States[i];
            m_Clips[i] = clip;
            state.clip = clip;
        }

        public bool isPlaying { get { return States.Any(s => s.enabled); } }

        public bool Play()
        {
            var s = m_Clip == null ? null : States.FirstOrDefault(x => x.clip == m_Clip);
            return s != null && Play(s);
        }

        /// <summary>Stops the other states; a state already playing goes on from its time, as in Unity.</summary>
        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            return Play(s);
        }

        bool Play(AnimationState state)
        {
            foreach (var s in States)
                if (s != state && s.enabled) s.End();
            if (!state.enabled) state.Begin(state.speed < 0f ? state.length : 0f);
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        /// <summary>Stops and rewinds every state.</summary>
        public void Stop()
        {
            foreach (var s in States) s.End();
        }

        public void Stop(string name) { this[name]?.End(); }

        public void Rewind()
        {
            foreach (var s in States) s.time = 0f;
        }

        public void Rewind(string name)
        {
            var s = this[name];
            if (s != null) s.time = 0f;
        }

        public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

        void OnEnable()
        {
            if (m_Clip != null) Play();
        }

        /// <summary>Frame loop hook (after Update): advances the playing states of Animations and Animators.</summary>
        internal static void InternalStep(float dt)
        {
            foreach (Animation a in FindAll(typeof(Animation), false).ToArray())
            {
                if (!a.isActiveAndEnabled) continue;
                foreach (var (s, gen) in a.States.Where(s => s.enabled).Select(s => (s, s.m_Gen)).ToArray())
                    if (s.m_Gen == gen && s.enabled && a.isActiveAndEnabled) s.Step(dt);
            }
            foreach (Animator a in FindAll(typeof(Animator), false).ToArray())
                if (a.isActiveAndEnabled) a.Step(dt);
        }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
        public int shortNameHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    /// <summary>
    /// Animator without a state machine: it keeps the state last played (by hash). States the
    /// host gave a clip (AddState) also run that clip's time and send its events.
    /// </summary>
    public class Animator : Behaviour
    {
        List<string> m_StateNames = new List<string>();
        List<AnimationClip> m_StateClips = new List<AnimationClip>();
        float m_Speed = 1f;
        [NonSerialized] int m_Hash;
        [NonSerialized] string m_Name;
        [NonSerialized] AnimationState m_State;
        [NonSerialized] float m_Elapsed;

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        /// <summary>Host side (controller authoring): a state, named "Layer.State" or "State", playing a clip.</summary>
        public void AddState(string stateName, AnimationClip clip)
        {
            m_StateNames.Add(stateName);
            m_StateClips.Add(clip);
        }

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
            }
            return (int)~crc;
        }

        static string ShortName(string name) { return name.Substring(name.LastIndexOf('.') + 1); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(StringToHash(stateName), layer, normalizedTime); }

        /// <summary>Enters the state (by full-path or short-name hash); without a normalizedTime the current state goes on.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (stateNameHash == m_Hash && m_Name != null && float.IsNegativeInfinity(normalizedTime)) return;
            if (m_State != null) m_State.enabled = false;
            int i = m_StateNames.FindIndex(n => StringToHash(n) == stateNameHash || StringToHash(ShortName(n)) == stateNameHash);
            m_Hash = stateNameHash;
            m_Name = i < 0 ? null : m_StateNames[i];
            m_State = null;
            m_Elapsed = 0f;
            if (i < 0) return;
            var clip = m_StateClips[i];
            m_State = new AnimationState(this, clip, m_Name) { wrapMode = clip.wrapMode == WrapMode.Loop ? WrapMode.Loop : WrapMode.ClampForever };
            float from = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_Elapsed = from * clip.length;
            m_State.Begin(clip.wrapMode == WrapMode.Loop && clip.length > 0f ? m_Elapsed % clip.length : Mathf.Min(m_Elapsed, clip.length));
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateName, layer, normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) { Play(stateNameHash, layer, normalizedTime); }

        /// <summary>The state last played; normalizedTime counts whole loops and goes past 1, as in Unity (0 without a clip).</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_Name == null) return new AnimatorStateInfo { fullPathHash = m_Hash, shortNameHash = m_Hash };
            float len = m_State.length;
            return new AnimatorStateInfo
            {
                fullPathHash = StringToHash(m_Name.Contains('.') ? m_Name : "Base Layer." + m_Name),
                shortNameHash = StringToHash(ShortName(m_Name)),
                normalizedTime = len > 0f ? m_Elapsed / len : 0f,
                length = len,
            };
        }

        internal void Step(float dt)
        {
            if (m_State == null) return;
            var state = m_State;
            m_Elapsed += dt * m_Speed;
            state.Step(dt * m_Speed);
        }
    }
}
