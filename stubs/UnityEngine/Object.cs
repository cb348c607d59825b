// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        static int _NextId = 1;
        internal int _Id = _NextId++;
        internal bool _Destroyed;
        public string name { get; set; } = "";

        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && _Destroyed;
        public override int GetHashCode() => _Id;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x._Destroyed;
            bool yNull = ReferenceEquals(y, null) || y._Destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o._Destroyed;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Clone(original, null, false, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Clone(original, parent, false, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj == null) return;
            Engine.ScheduleDestroy(obj, t);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject._Scene = Engine.DontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in Engine.NewestFirst())
            {
                if (!go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) return go;
                foreach (Component c in go._Components)
                    if (type.IsInstanceOfType(c) && !c._Destroyed && (!(c is Behaviour b) || b.enabled)) return c;
            }
            return null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Engine.NewestFirst())
                if (go.activeInHierarchy)
                    found.AddRange(go._Components.OfType<T>().Where(c => !c._Destroyed));
            return found.ToArray();
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal bool _ActiveSelf = true;
        internal bool _IsAsset;
        internal Scene _Scene;
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            _Scene = Engine.CreationScene;
            Component t = new Transform();
            t._GameObject = this;
            _Components.Add(t);
            Engine.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)_Components[0];
        public bool activeSelf => _ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (_Destroyed || !_ActiveSelf) return false;
                Transform p = transform.parent;
                return p == null ? !_IsAsset : p.gameObject.activeInHierarchy;
            }
        }
        public Scene scene => transform.root.gameObject._Scene;

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value) return;
            List<GameObject> before = transform.Subtree().Select(t => t.gameObject).Where(g => g.activeInHierarchy).ToList();
            _ActiveSelf = value;
            if (value)
            {
                foreach (Transform t in transform.Subtree())
                    if (t.gameObject.activeInHierarchy && !before.Contains(t.gameObject))
                        Engine.Activate(t.gameObject);
            }
            else
            {
                foreach (GameObject g in before)
                    if (!g.activeInHierarchy) Engine.Deactivate(g);
            }
        }


        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            // No DisallowMultipleComponent check is made, so a second copy of such a component is
            // always added. Unity refuses that case and returns null.
            Component c = (Component)Activator.CreateInstance(type, true);
            c._GameObject = this;
            c.name = name;
            _Components.Add(c);
            if (activeInHierarchy) Engine.Awaken(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _Components.FirstOrDefault(c => !c._Destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => _Components.Where(c => !c._Destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            foreach (Transform t in transform.Subtree())
                if (includeInactive || t.gameObject.activeInHierarchy)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Subtree().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.activeInHierarchy || _IsAssetTree)
                {
                    Component c = t.gameObject.GetComponent(type);
                    if (c != null) return c;
                }
            return null;
        }
        bool _IsAssetTree => transform.root.gameObject._IsAsset;

        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (Component c in _Components.ToArray())
                if (c is MonoBehaviour mb && !mb._Destroyed)
                    received |= Engine.Message(mb, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            parts = parts.Where(p => p.Length > 0).ToArray();
            foreach (GameObject go in Engine.NewestFirst())
            {
                if (!go.activeInHierarchy) continue;
                Transform t = go.transform;
                bool match = true;
                for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                    if (t == null || t.name != parts[i]) { match = false; break; }
                if (match && (!rooted || t == null)) return go;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject _GameObject;
        public GameObject gameObject => _GameObject;
        public Transform transform => _GameObject?.transform;
        public string tag { get => _GameObject.tag; set => _GameObject.tag = value; }
        public new string name { get => _GameObject != null ? _GameObject.name : base.name; set { if (_GameObject != null) _GameObject.name = value; else base.name = value; } }
        public T GetComponent<T>() => _GameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _GameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => _GameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value) => _GameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _Enabled = true;
        public bool enabled
        {
            get => _Enabled;
            set
            {
                if (_Enabled == value) return;
                _Enabled = value;
                if (this is MonoBehaviour mb && gameObject != null && gameObject.activeInHierarchy && mb._Awoken)
                {
                    if (value) Engine.Enable(mb); else Engine.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => _Enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _Awoken, _Started, _OnEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return Engine.StartCoroutine(this, routine);
        }
        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            IEnumerator routine = (IEnumerator)Engine.FindMethod(GetType(), methodName).Invoke(this, value == null ? null : new[] { value });
            Coroutine co = StartCoroutine(routine);
            if (co != null) co._MethodName = methodName;
            return co;
        }
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, null, methodName);
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine._Stopped = true; }
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
        public static void print(object message) => Debug.Log(message);
    }
}
