// Stand-in for the Unity engine's UI, event system, scenes, events and VR tracking.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [field: SerializeField] public string text { get; set; } = "";
        [field: SerializeField] public Font font { get; set; }
    }

    public class Image : MaskableGraphic
    {
        [field: SerializeField] public Sprite sprite { get; set; }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system passed in is not kept; Unity's BaseEventData keeps it for its input
        /// module and selection properties.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, d) => h.OnPointerExit((PointerEventData)d);
        public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, d) => h.OnPointerUp((PointerEventData)d);

        /// <summary>Calls the handler on every active, enabled component of the target that implements it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null || !target.activeInHierarchy) return false;
            List<T> handlers = target._Components.Where(c => !c._Destroyed && (!(c is Behaviour b) || b.enabled)).OfType<T>().ToList();
            foreach (T handler in handlers) functor(handler, eventData);
            return handlers.Count > 0;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static readonly List<(AsyncOperation op, Scene scene, bool load)> _Pending = new List<(AsyncOperation, Scene, bool)>();
        static readonly List<Scene> _Loaded = new List<Scene>();
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            // The mode is not stored: every load acts as additive, sceneLoaded always gets
            // Additive, and with Single no other scene is unloaded as Unity would do.
            _Pending.Add((op, new Scene(sceneName), true));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (!_Loaded.Any(s => s.name == sceneName)) return null;
            AsyncOperation op = new AsyncOperation();
            _Pending.Add((op, _Loaded.First(s => s.name == sceneName), false));
            return op;
        }

        internal static void Reset()
        {
            _Pending.Clear();
            _Loaded.Clear();
            sceneLoaded = null;
        }


        // The operations started during a frame are done after the next frame.
        internal static void EndFrame()
        {
            foreach (var p in _Pending.ToList())
            {
                if (!p.op._Started) { p.op._Started = true; continue; }
                _Pending.Remove(p);
                if (p.load)
                {
                    _Loaded.Add(p.scene);
                    Scene before = Engine.CreationScene;
                    Engine.CreationScene = p.scene;
                    try { sceneLoaded?.Invoke(p.scene, LoadSceneMode.Additive); }
                    finally { Engine.CreationScene = before; }
                }
                else
                {
                    _Loaded.Remove(p.scene);
                    Engine.DestroyScene(p.scene);
                }
                p.op.isDone = true;
                // Progress goes straight from 0 to 1; Unity reports values in between while
                // loading.
                p.op.progress = 1;
            }
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool _Started;
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        /// <summary>
        /// Never read here: a load completes even when this is false, whereas Unity holds the load
        /// at 0.9 progress until it is set true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> _Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => _Listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in _Listeners.ToList()) a(); }
    }
}

namespace UnityEngine.VR
{
    public enum VRNode { LeftEye, RightEye, CenterEye, Head, LeftHand, RightHand }

    /// <summary>The headset's tracking: a device, so its rotation is what the host sets.</summary>
    public static class InputTracking
    {
        static readonly Dictionary<VRNode, Quaternion> _Rotations = new Dictionary<VRNode, Quaternion>();
        public static Quaternion GetLocalRotation(VRNode node) => _Rotations.TryGetValue(node, out Quaternion q) ? q : Quaternion.identity;
        internal static void SetLocalRotation(VRNode node, Quaternion rotation) => _Rotations[node] = rotation;
    }
}
