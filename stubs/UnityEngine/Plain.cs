// Stand-in for the Unity engine: lights, gizmos, render settings, particles, audio and animators
// (UnityEngine). Plain: state is stored, nothing is shown, played or animated.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's lights, gizmos, render settings, particle systems, audio sources and
    /// animators by storing whatever is set and answering reads from that storage. Play, Pause and
    /// Stop only switch flags, and animator parameters and the last played state sit in a table
    /// keyed weakly on each Animator.
    /// </summary>
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;

        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;

        public float range { get; set; } = 10f;

        public LightShadows shadows { get; set; } = LightShadows.None;
    }

    // Editor drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.grey;
        public static float fogDensity { get; set; } = 0.01f;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
        public static Color ambientLight { get; set; } = Color.black;
        public static Material skybox { get; set; }

        // Back to the defaults; the engine's reset can call it.
        internal static void Reset()
        {
            fog = false;
            fogColor = Color.grey;
            fogDensity = 0.01f;
            fogStartDistance = 0f;
            fogEndDistance = 300f;
            ambientLight = Color.black;
            skybox = null;
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    // Plain: play state and emission settings are kept; no particle ever exists.
    public class ParticleSystem : Component
    {
        [SerializeField]
        private bool _emissionEnabled = true;
        // Replaced on every change, never written in place (see Renderer).
        [SerializeField]
        private Burst[] _bursts = new Burst[0];

        private bool _isPlaying;
        private bool _isPaused;

        public bool isPlaying { get { return _isPlaying; } }
        public bool isPaused { get { return _isPaused; } }
        public bool isStopped { get { return !_isPlaying && !_isPaused; } }
        public bool isEmitting { get { return _isPlaying && _emissionEnabled; } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            _isPlaying = true;
            _isPaused = false;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            _isPlaying = false;
            _isPaused = false;
        }

        public void Pause()
        {
            if (_isPlaying)
            {
                _isPlaying = false;
                _isPaused = true;
            }
        }

        public void Clear() { }

        public void Emit(int count) { }

        public struct Burst
        {
            public float time;
            public short minCount;
            public short maxCount;

            public Burst(float time, int count)
            {
                this.time = time;
                minCount = (short)count;
                maxCount = (short)count;
            }
        }

        // Writes go straight to the owning system, as Unity's module structs do.
        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public bool enabled
            {
                get { return _system._emissionEnabled; }
                set { _system._emissionEnabled = value; }
            }

            public int burstCount { get { return _system._bursts.Length; } }

            // A missing burst reads as an empty one.
            public Burst GetBurst(int index)
            {
                Burst[] bursts = _system._bursts;
                return index >= 0 && index < bursts.Length ? bursts[index] : new Burst(0f, 0);
            }

            public void SetBurst(int index, Burst burst)
            {
                Burst[] old = _system._bursts;
                Burst[] next = new Burst[Math.Max(old.Length, index + 1)];
                Array.Copy(old, next, old.Length);
                next[index] = burst;
                _system._bursts = next;
            }
        }
    }

    public class AudioClip : Object
    {
        private float _length;

        public float length { get { return _length; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip._length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    // Plain: isPlaying is true from Play until Stop; one-shots change nothing.
    public class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip _clip;
        [SerializeField]
        private float _volume = 1f;
        [SerializeField]
        private float _spatialBlend;

        private bool _isPlaying;
        private float _time;

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public float spatialBlend
        {
            get { return _spatialBlend; }
            set { _spatialBlend = Mathf.Clamp01(value); }
        }

        public float minDistance { get; set; } = 1f;

        public float maxDistance { get; set; } = 500f;

        public int priority { get; set; } = 128;

        public bool isPlaying { get { return _isPlaying; } }

        public float time
        {
            get { return _time; }
            set { _time = value; }
        }

        /// <summary>
        /// The stub never advances time, and isPlaying never turns false when a clip ends. In
        /// Unity, a clip that does not loop stops playing by itself when it reaches its end.
        /// </summary>
        public void Play()
        {
            if (_clip != null)
            {
                _isPlaying = true;
            }
        }

        public void Stop()
        {
            _isPlaying = false;
            _time = 0f;
        }

        public void Pause()
        {
            _isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip) { }

        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name;
        public AnimatorControllerParameterType type;
    }

    public struct AnimatorStateInfo
    {
        private readonly int _hash;
        private readonly float _normalizedTime;

        internal AnimatorStateInfo(int hash, float normalizedTime)
        {
            _hash = hash;
            _normalizedTime = normalizedTime;
        }

        /// <summary>
        /// Here fullPathHash and shortNameHash return the same value. In Unity the full path hash
        /// includes the layer name, so the two normally differ.
        /// </summary>
        public int fullPathHash { get { return _hash; } }
        public int shortNameHash { get { return _hash; } }
        public float normalizedTime { get { return _normalizedTime; } }

        /// <summary>
        /// This matches only the exact name that was hashed, and it never matches before any state
        /// has been played. Unity's IsName accepts either the short state name or the full layer
        /// path.
        /// </summary>
        public bool IsName(string name) { return _hash != 0 && Animator.StringToHash(name) == _hash; }
    }

    // Plain: parameters are stored as they are set (no controller declares them); the state is
    // the last one played. Triggers stay set until reset: no transition consumes them.
    public class Animator : Behaviour
    {
        private class Param
        {
            public AnimatorControllerParameterType type;
            public float value;
        }

        // Runtime state lives outside the component's fields, so a clone starts fresh as in Unity.
        private class State
        {
            public readonly Dictionary<string, Param> parameters = new Dictionary<string, Param>();
            public int stateHash;
            public float normalizedTime;
        }

        private static readonly ConditionalWeakTable<Animator, State> _states = new ConditionalWeakTable<Animator, State>();



        private State state { get { return _states.GetOrCreateValue(this); } }

        public float speed { get; set; } = 1f;

        public float playbackTime { get; set; }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                List<AnimatorControllerParameter> list = new List<AnimatorControllerParameter>();
                foreach (KeyValuePair<string, Param> kv in state.parameters)
                {
                    list.Add(new AnimatorControllerParameter { name = kv.Key, type = kv.Value.type });
                }
                return list.ToArray();
            }
        }

        public static int StringToHash(string name)
        {
            // FNV-1a: stable across runs.
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "")
                {
                    h = (h ^ c) * 16777619;
                }
                return (int)h;
            }
        }

        public void SetFloat(string name, float value) { Set(name, AnimatorControllerParameterType.Float, value); }
        public float GetFloat(string name) { return Get(name); }
        public void SetInteger(string name, int value) { Set(name, AnimatorControllerParameterType.Int, value); }
        public int GetInteger(string name) { return (int)Get(name); }
        public void SetBool(string name, bool value) { Set(name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public bool GetBool(string name) { return Get(name) != 0f; }
        public void SetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 1f); }
        public void ResetTrigger(string name) { Set(name, AnimatorControllerParameterType.Trigger, 0f); }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(StringToHash(stateName), layer, normalizedTime);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The new state shows up at once in GetCurrentAnimatorStateInfo, and the layer
            // argument is ignored. Unity applies Play on the next animator update.
            state.stateHash = stateNameHash;
            state.normalizedTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(state.stateHash, state.normalizedTime);
        }

        // Back to the defaults: values cleared (names kept), default state.
        public void Rebind()
        {
            State s = state;
            foreach (Param p in s.parameters.Values)
            {
                p.value = 0f;
            }
            s.stateHash = 0;
            s.normalizedTime = 0f;
        }

        private void Set(string name, AnimatorControllerParameterType type, float value)
        {
            if (name == null)
            {
                return;
            }
            Param p;
            if (!state.parameters.TryGetValue(name, out p))
            {
                p = new Param();
                state.parameters[name] = p;
            }
            p.type = type;
            p.value = value;
        }

        private float Get(string name)
        {
            Param p;
            return name != null && state.parameters.TryGetValue(name, out p) ? p.value : 0f;
        }
    }
}
