// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 a, T1 b, T2 c, T3 d);

    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> _listeners = new List<Delegate>();
        public void RemoveAllListeners() => _listeners.Clear();
        /// <summary>
        /// Only runtime listeners are called, whereas Unity's UnityEvent also calls the persistent
        /// listeners set in the Inspector.
        /// </summary>
        protected void Invoke(params object[] args)
        {
            foreach (var d in _listeners.ToArray()) d.DynamicInvoke(args);
        }
    }
    [Serializable] public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction a) => _listeners.Add(a);
        public void RemoveListener(UnityAction a) => _listeners.Remove(a);
        public void Invoke() => base.Invoke();
    }
    [Serializable] public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> a) => _listeners.Add(a);
        public void RemoveListener(UnityAction<T0> a) => _listeners.Remove(a);
        public void Invoke(T0 a) => base.Invoke(a);
    }
    [Serializable] public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> a) => _listeners.Add(a);
        public void RemoveListener(UnityAction<T0, T1> a) => _listeners.Remove(a);
        public void Invoke(T0 a, T1 b) => base.Invoke(a, b);
    }
    [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> a) => _listeners.Add(a);
        public void RemoveListener(UnityAction<T0, T1, T2> a) => _listeners.Remove(a);
        public void Invoke(T0 a, T1 b, T2 c) => base.Invoke(a, b, c);
    }
}
