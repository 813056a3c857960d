// Stand-in for UnityEngine.GameObject: components, activation, tags, layers, lookups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _dontDestroy;
        /// <summary>False for a prefab asset (loaded, not instantiated): its scripts get no messages.</summary>
        internal bool _inScene;
        string _tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        public GameObject(string name, params Type[] components) : this(name, true)
        {
            foreach (var t in components) if (GetComponent(t) == null || t == typeof(RectTransform)) AddComponent(t);
        }
        internal GameObject(string name, bool inScene, bool register = true)
        {
            this.name = name;
            _inScene = inScene;
            var tr = new Transform();
            tr._gameObject = this;
            _components.Add(tr);
            if (inScene && register) Engine.Register(this);
        }

        public Transform transform => (Transform)_components[0];
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t != null; t = t._parent) if (!t._gameObject._activeSelf) return false;
                return !_destroyed;
            }
        }
        /// <summary>
        /// Any string is accepted, and null becomes "Untagged", whereas Unity throws when the tag
        /// is not defined in the tag manager.
        /// </summary>
        public string tag { get => _tag; set => _tag = value ?? "Untagged"; }
        public bool CompareTag(string t) => _tag == t;
        /// <summary>
        /// Always the active scene, whereas Unity returns the scene the object belongs to, such as
        /// the DontDestroyOnLoad scene.
        /// </summary>
        public UnityEngine.SceneManagement.Scene scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene();

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            bool before = activeInHierarchy;
            _activeSelf = value;
            bool after = activeInHierarchy;
            if (_inScene && before != after) Engine.OnActiveChanged(this, after);
        }
        [Obsolete] public bool active { get => activeSelf; set => SetActive(value); }

        public Component AddComponent(Type type)
        {
            if (type == null) return null;
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (rt != null && GetComponent(rt) == null) AddComponent(rt);
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rtr) return rtr;
                var r = new RectTransform();
                r.CopyFrom(transform);
                _components[0] = r;
                return r;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._gameObject = this;
            _components.Add(c);
            if (_inScene) Engine.OnComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => _components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c._destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => _components.FirstOrDefault(c => c.GetType().Name == type && !c._destroyed);
        public bool TryGetComponent<T>(out T comp) { comp = GetComponent<T>(); return comp != null; }
        public Component[] GetComponents(Type type) => _components.Where(c => type.IsInstanceOfType(c) && !c._destroyed).ToArray();
        public T[] GetComponents<T>() => _components.Where(c => c is T && !c._destroyed).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { result.Clear(); result.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> result) => GetComponentsInChildren(false, result);
        public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(transform, type, includeInactive, list);
            return list.ToArray();
        }
        static void Collect(Transform t, Type type, bool inactive, List<Component> list)
        {
            var go = t._gameObject;
            if (go._destroyed || (!inactive && !go.activeInHierarchy)) return;
            list.AddRange(go.GetComponents(type));
            foreach (var ch in t._children.ToArray()) Collect(ch, type, inactive, list);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type) => GetComponentInParent(type, false);
        public Component GetComponentInParent(Type type, bool includeInactive) => GetComponentsInParent(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (var t = transform; t != null; t = t._parent)
                if (includeInactive || t._gameObject.activeInHierarchy) list.AddRange(t._gameObject.GetComponents(type));
            return list.ToArray();
        }

        public void SendMessage(string method) => SendMessage(method, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, object value) => SendMessage(method, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string method, SendMessageOptions o) => SendMessage(method, null, o);
        /// <summary>
        /// The options argument is ignored, so a missing receiver goes unreported, whereas Unity
        /// logs an error under RequireReceiver when no component has the method.
        /// </summary>
        public void SendMessage(string method, object value, SendMessageOptions options)
        {
            foreach (var c in _components.OfType<MonoBehaviour>().ToArray()) Engine.SendMessageTo(c, method, value);
        }
        public void SendMessageUpwards(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
        {
            // As with SendMessage, RequireReceiver raises no error here when nothing along the
            // parent chain handles the method.
            for (var t = transform; t != null; t = t._parent) t._gameObject.SendMessage(method, value, o);
        }
        public void BroadcastMessage(string method, object value = null, SendMessageOptions o = SendMessageOptions.RequireReceiver)
        {
            foreach (var mb in GetComponentsInChildren<MonoBehaviour>()) Engine.SendMessageTo(mb, method, value);
        }

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains('/'))
            {
                var parts = name.Trim('/').Split(new[] { '/' }, 2);
                foreach (var r in Engine.Roots()) if (r.name == parts[0] && r.activeInHierarchy)
                    {
                        if (parts.Length == 1) return r;
                        var f = r.transform.Find(parts[1]);
                        if (f != null && f.gameObject.activeInHierarchy) return f.gameObject;
                    }
                return null;
            }
            return Engine.AllGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        /// <summary>
        /// An undefined tag just returns an empty array here, whereas Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllGameObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
    }
}
