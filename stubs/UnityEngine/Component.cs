// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour (coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Component, Behaviour and MonoBehaviour as thin wrappers: lookups and
    /// messages forward to the owning GameObject, while enable changes, coroutines and Invoke are
    /// handed to a shared Engine class that steps them.
    /// </summary>
    public class Component : Object
    {
        internal GameObject _gameObject;
        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; } }
        public string tag { get => _gameObject.tag; set => _gameObject.tag = value; }
        public bool CompareTag(string t) => _gameObject.CompareTag(t);

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(string type) => _gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T c) => _gameObject.TryGetComponent(out c);
        public Component[] GetComponents(Type type) => _gameObject.GetComponents(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> r) => _gameObject.GetComponents(r);
        public T GetComponentInChildren<T>() => _gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type t) => _gameObject.GetComponentInChildren(t);
        public Component GetComponentInChildren(Type t, bool inactive) => _gameObject.GetComponentInChildren(t, inactive);
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> r) => _gameObject.GetComponentsInChildren(includeInactive, r);
        public void GetComponentsInChildren<T>(List<T> r) => _gameObject.GetComponentsInChildren(r);
        public Component[] GetComponentsInChildren(Type t) => _gameObject.GetComponentsInChildren(t);
        public Component[] GetComponentsInChildren(Type t, bool inactive) => _gameObject.GetComponentsInChildren(t, inactive);
        public T GetComponentInParent<T>() => _gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool inactive) => _gameObject.GetComponentInParent<T>(inactive);
        public Component GetComponentInParent(Type t) => _gameObject.GetComponentInParent(t);
        public T[] GetComponentsInParent<T>() => _gameObject.GetComponentsInParent<T>();
        public T[] GetComponentsInParent<T>(bool inactive) => _gameObject.GetComponentsInParent<T>(inactive);
        public void SendMessage(string m) => _gameObject.SendMessage(m);
        public void SendMessage(string m, object v) => _gameObject.SendMessage(m, v);
        public void SendMessage(string m, object v, SendMessageOptions o) => _gameObject.SendMessage(m, v, o);
        public void SendMessageUpwards(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => _gameObject.SendMessageUpwards(m, v, o);
        public void BroadcastMessage(string m, object v = null, SendMessageOptions o = SendMessageOptions.RequireReceiver) => _gameObject.BroadcastMessage(m, v, o);
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_gameObject != null && _gameObject._inScene && _gameObject.activeInHierarchy && !_destroyed)
                    Engine.OnEnabledChanged(this, value);
            }
        }
        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (_gameObject == null || !_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.StartCoroutine(co);
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Engine.FindMethod(GetType(), methodName);
            if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var co = StartCoroutine(e);
            if (co != null) co._methodName = methodName;
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.Stop(); }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in Engine.CoroutinesOf(this)) if (c._root == routine) c.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in Engine.CoroutinesOf(this)) if (c._methodName == methodName) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in Engine.CoroutinesOf(this)) c.Stop(); }

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time);
        public void CancelInvoke() => Engine.CancelInvoke(this, null);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
        public bool IsInvoking() => Engine.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    /// <summary>A running coroutine: a stack of enumerators stepped by the engine each frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal string _methodName;
        internal bool _done;
        internal object _wait;
        internal float _waitUntil;
        internal int _frameStarted;

        internal Coroutine(MonoBehaviour owner, IEnumerator root)
        {
            _owner = owner; _root = root; _stack.Push(root);
        }
        internal void Stop() { _done = true; _stack.Clear(); }
    }
}
