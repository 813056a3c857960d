using System;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// A state machine with a view. StartFSM makes an object of the view's name and loads the view
    /// prefab (bundle, name) under it through the asset service; Loaded turns true when it is
    /// there. The view's Animator has one state per name of the state enum. CrossFadeTriggerState
    /// cross-fades the Animator to the state's name and raises EventRaise with an Event of that
    /// name whose parameter is the state; a state set before the view loads is applied on load.
    /// </summary>
    public class VisualFSM : TKBehaviour
    {
        public event EventHandler<EventRaiseEventArgs> EventRaise;
        public bool Loaded { get; private set; }

        private Type _stateType;
        private Animator _animator;
        private int? _pendingState;

        public static VisualFSM StartFSM<TEnum>(string bundle, string name)
        {
            GameObject go = new GameObject(name);
            VisualFSM fsm = go.AddComponent<VisualFSM>();
            fsm._stateType = typeof(TEnum);
            ResourceUtil.LoadAssetToReleaseList<GameObject>(bundle, name, fsm.OnViewLoaded, fsm);
            return fsm;
        }

        void OnViewLoaded(GameObject prefab, string name)
        {
            if (this == null)
                return;
            if (prefab == null)
            {
                Diagnostic.Error("VisualFSM view load fail! " + name);
                return;
            }
            GameObject view = Instantiate(prefab) as GameObject;
            view.name = prefab.name;
            view.transform.SetParent(transform, false);
            _animator = view.GetComponentInChildren<Animator>(true);
            Loaded = true;
            if (_pendingState.HasValue)
            {
                int state = _pendingState.Value;
                _pendingState = null;
                CrossFadeTriggerState(state);
            }
        }

        public void CrossFadeTriggerState(int state)
        {
            if (!Loaded)
            {
                _pendingState = state;
                return;
            }
            string stateName = _stateType != null && Enum.IsDefined(_stateType, state) ? Enum.GetName(_stateType, state) : state.ToString();
            if (_animator != null)
                _animator.CrossFade(stateName, 0.1f);
            if (EventRaise != null)
                EventRaise(this, new EventRaiseEventArgs(new Event(stateName, state)));
        }
    }
}
