// Stand-in for the Unity engine's animation, sound, effects and looks: Animation that plays clips for
// their length, Animator with a plain state machine, AudioSource, ParticleSystem, renderers, materials.
// Nothing is drawn or heard; each keeps what is set on it and its timing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        [field: SerializeField] public float length { get; set; } = 1f;
        [field: SerializeField] public WrapMode wrapMode { get; set; }
        public AnimationClip() { }
        /// <summary>A blank clip of a length: the art itself is not here.</summary>
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    [Serializable]
    public class AnimationState
    {
        [SerializeField] internal AnimationClip _Clip;
        [SerializeField] internal string _Name;
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public WrapMode wrapMode { get; set; }
        public bool enabled { get; set; }
        public float length => _Clip.length;
        public string name => _Name;
        public AnimationClip clip => _Clip;
        public AnimationState() { }
    }

    public class Animation : Behaviour, IFrameTicker
    {
        [SerializeField] List<AnimationState> _States = new List<AnimationState>();
        [field: SerializeField] public AnimationClip clip { get; set; }

        public void AddClip(AnimationClip inClip, string newName)
        {
            _States.RemoveAll(s => s._Name == newName);
            _States.Add(new AnimationState { _Clip = inClip, _Name = newName, wrapMode = inClip.wrapMode });
            if (clip == null) clip = inClip;
        }

        public AnimationState this[string stateName] => _States.FirstOrDefault(s => s._Name == stateName);
        public bool isPlaying => _States.Any(s => s.enabled);
        public bool IsPlaying(string stateName) => this[stateName]?.enabled == true;

        public bool Play() => clip != null && Play(clip.name);
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null) return false;
            foreach (AnimationState s in _States) s.enabled = false;
            if (state.speed >= 0 && state.time >= state.length) state.time = 0;
            if (state.speed < 0 && state.time <= 0) state.time = state.length;
            state.enabled = true;
            return true;
        }

        public void Rewind() { foreach (AnimationState s in _States) s.time = 0; }

        void IFrameTicker.Tick(float deltaTime)
        {
            foreach (AnimationState s in _States.Where(s => s.enabled))
            {
                s.time += deltaTime * s.speed;
                if (s.wrapMode == WrapMode.Loop) { s.time = Mathf.Repeat(s.time, s.length); continue; }
                if (s.time >= s.length && s.speed > 0) { s.time = s.length; s.enabled = false; }
                else if (s.time <= 0 && s.speed < 0) { s.time = 0; s.enabled = false; }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string _Name;
        internal float _Length, _Time;
        public float length => _Length;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip _Clip;
        public AnimationClip clip => _Clip;
    }

    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>
    /// An animator controller asset in plain form: states with a clip and behaviours, and transitions
    /// on a trigger, a bool or the end of the state's clip. The host builds it, as the editor would.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal class State { public string Name; public AnimationClip Clip; public StateMachineBehaviour[] Behaviours; }
        internal class Transition { public string From, To, Parameter; public bool Value, OnExitTime; }
        internal readonly List<State> _States = new List<State>();
        internal readonly List<Transition> _Transitions = new List<Transition>();

        public void AddState(string stateName, AnimationClip stateClip, params StateMachineBehaviour[] behaviours) =>
            _States.Add(new State { Name = stateName, Clip = stateClip, Behaviours = behaviours });
        /// <summary>From a state (null: any state) to another when a trigger is set or a bool has the value.</summary>
        public void AddTransition(string from, string to, string parameter, bool value = true) =>
            _Transitions.Add(new Transition { From = from, To = to, Parameter = parameter, Value = value });
        /// <summary>From a state to another once its clip has played.</summary>
        public void AddExitTransition(string from, string to) =>
            _Transitions.Add(new Transition { From = from, To = to, OnExitTime = true });
    }

    public class Animator : Behaviour, IFrameTicker
    {
        [field: SerializeField] public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        readonly HashSet<string> _Triggers = new HashSet<string>();
        readonly Dictionary<string, bool> _Bools = new Dictionary<string, bool>();
        RuntimeAnimatorController.State _Current;
        float _StateTime;

        public void SetTrigger(string name) => _Triggers.Add(name);
        public void SetBool(string name, bool value) => _Bools[name] = value;

        /// <summary>
        /// The layer index is ignored and the stub has a single layer, unlike Unity, which returns
        /// the clips playing on the given layer.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            _Current?.Clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { _Clip = _Current.Clip } };

        AnimatorStateInfo Info() => new AnimatorStateInfo { _Name = _Current?.Name, _Length = _Current?.Clip?.length ?? 0, _Time = _StateTime };

        void IFrameTicker.Tick(float deltaTime)
        {
            RuntimeAnimatorController controller = runtimeAnimatorController;
            if (controller == null || controller._States.Count == 0) return;
            if (_Current == null) { Enter(controller._States[0]); return; }
            _StateTime += deltaTime;
            foreach (RuntimeAnimatorController.Transition t in controller._Transitions)
            {
                if (t.From != null && t.From != _Current.Name) continue;
                if (t.From == null && t.To == _Current.Name) continue;
                bool go = t.OnExitTime ? _StateTime >= (_Current.Clip?.length ?? 0)
                    : _Triggers.Contains(t.Parameter) || (_Bools.TryGetValue(t.Parameter, out bool v) && v == t.Value);
                if (!go) continue;
                if (!t.OnExitTime) _Triggers.Remove(t.Parameter);
                foreach (StateMachineBehaviour b in _Current.Behaviours) b.OnStateExit(this, Info(), 0);
                Enter(controller._States.First(s => s.Name == t.To));
                return;
            }
            foreach (StateMachineBehaviour b in _Current.Behaviours) b.OnStateUpdate(this, Info(), 0);
        }

        void Enter(RuntimeAnimatorController.State state)
        {
            _Current = state;
            _StateTime = 0;
            foreach (StateMachineBehaviour b in state.Behaviours) b.OnStateEnter(this, Info(), 0);
        }
    }

    public class AudioClip : Object
    {
        [field: SerializeField] public float length { get; private set; }
        /// <summary>
        /// Only the name and a length in seconds, samples divided by frequency, are kept: 44100
        /// samples at 22050 Hz gives 2. The channels and stream arguments are ignored and no sample
        /// data is held, unlike Unity, whose clip carries those settings and audio data.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
        /// <summary>
        /// This stub always reports success and frees nothing, unlike Unity, which unloads the
        /// clip's audio data.
        /// </summary>
        public bool UnloadAudioData() => true;
    }

    public class AudioSource : Behaviour, IFrameTicker
    {
        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public float volume { get; set; } = 1f;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { time = 0; isPlaying = clip != null; }
        public void Stop() { time = 0; isPlaying = false; }
        public void Pause() { isPlaying = false; }
        void IFrameTicker.Tick(float deltaTime)
        {
            if (!isPlaying) return;
            time += deltaTime;
            if (time < clip.length) return;
            if (loop) time = clip.length > 0 ? time % clip.length : 0;
            else { time = 0; isPlaying = false; }
        }
    }

    public class ParticleSystem : Component, IFrameTicker
    {
        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem _System;
            internal MainModule(ParticleSystem system) { _System = system; }
            public float duration { get => _System._Duration; set => _System._Duration = value; }
            public MinMaxGradient startColor { get => _System._StartColor; set => _System._StartColor = value; }
            public bool loop { get => _System._Loop; set => _System._Loop = value; }
        }

        [SerializeField] float _Duration = 1f;
        [SerializeField] MinMaxGradient _StartColor = new MinMaxGradient(Color.white);
        [SerializeField] bool _Loop;
        float _Time;
        public MainModule main => new MainModule(this);
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true)
        {
            _Time = 0;
            isPlaying = true;
            if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Play(false);
        }
        public void Stop(bool withChildren = true)
        {
            isPlaying = false;
            if (withChildren) foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>()) if (child != this) child.Stop(false);
        }
        /// <summary>
        /// No particles are emitted or simulated here, unlike Unity. The stub only counts time
        /// since Play against the duration and stops a non-looping system once that is reached.
        /// </summary>
        void IFrameTicker.Tick(float deltaTime)
        {
            if (!isPlaying) return;
            _Time += deltaTime;
            if (_Time >= _Duration && !_Loop) isPlaying = false;
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        [SerializeField] Dictionary<string, Color> _Colors = new Dictionary<string, Color>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; _Colors = new Dictionary<string, Color>(source._Colors); name = source.name; }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public void SetColor(string propertyName, Color value) => _Colors[propertyName] = value;
        public Color GetColor(string propertyName) => _Colors.TryGetValue(propertyName, out Color c) ? c : Color.white;
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] _SharedMaterials = { new Material((Shader)null) { name = "Default-Material" } };
        Material[] _Materials;
        [field: SerializeField] public bool enabled { get; set; } = true;
        public Material material { get => materials.FirstOrDefault(); set => materials = new[] { value }; }
        public Material[] materials
        {
            get => _Materials ??= _SharedMaterials.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
            set { _Materials = value; _SharedMaterials = value; }
        }
        public Material[] sharedMaterials { get => _SharedMaterials.ToArray(); set { _SharedMaterials = value; _Materials = null; } }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
    }
    public class LineRenderer : Renderer { }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        [field: SerializeField] public Mesh sharedMesh { get; set; }
        /// <summary>
        /// This getter hands back the shared mesh itself, unlike Unity, which duplicates a shared
        /// mesh on first access and returns that copy. Here, edits through mesh reach every filter
        /// using the same mesh.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class Skybox : Behaviour
    {
        [field: SerializeField] public Material material { get; set; }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Font : Object { }

    public class TextMesh : Component
    {
        [field: SerializeField] public string text { get; set; }
        [field: SerializeField] public Color color { get; set; } = Color.white;
        [field: SerializeField] public Font font { get; set; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// The draw calls do nothing in this stub and only the color is stored, unlike Unity, which
        /// draws these shapes in the Scene view.
        /// </summary>
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
