/*
 * Runs registered callbacks when a GameObject is destroyed. ListenerDestroy reuses or adds one
 * DestroyListener per GameObject and returns a ListenerObj whose Dispose unsubscribes the
 * callback. OnDestroy fires every remaining callback once and then clears the list.
 */
namespace WelviVio.ScriptBinding
{
    using System;
    using UnityEngine;

    public class DestroyListener : MonoBehaviour
    {
        private Action onDestroy;

        public static ListenerObj ListenerDestroy(GameObject go, Action callback)
        {
            DestroyListener listener = go.GetComponent<DestroyListener>();
            if(listener == null)
            {
                listener = go.AddComponent<DestroyListener>();
            }
            var act = listener.AddDestroyListener(callback);
            return new ListenerObj(listener, act);
        }

        public Action AddDestroyListener(Action act)
        {
            // Adding the same delegate twice makes it fire twice; each removal drops only one
            // copy.
            onDestroy += act;
            return act;
        }

        public void RemoveDestroyListener(Action act)
        {
            onDestroy -= act;
        }

        public void ClearDelegateByTargetType(Type t)
        {
            if(onDestroy == null)
                return;
            // Loops over a snapshot, so removals inside the loop are safe; static-method delegates
            // have a null Target and are never removed.
            var del = onDestroy.GetInvocationList();
            foreach(var d in del)
            {
                if(t.IsInstanceOfType(d.Target))
                {
                    RemoveDestroyListener((Action)d);
                }
            }
        }

        protected void OnDestroy()
        {
            if(onDestroy != null)
                onDestroy();
            onDestroy = null;
        }

        public class ListenerObj : IDisposable
        {
            readonly DestroyListener owner;
            readonly Action action;

            internal ListenerObj(DestroyListener listener, Action act)
            {
                owner = listener;
                action = act;
            }

            public void Dispose()
            {
                owner.RemoveDestroyListener(action);
            }
        }
    }
}
