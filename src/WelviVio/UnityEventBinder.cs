/*
 * Fires a UnityEvent whenever a bound property reports a value different from the last one it
 * recorded.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace WelviVio
{
    /// <summary>
    /// UnityEvent类型绑定器，支持Contrext中property抛出任意自定义事件触发
    /// </summary>

    public class UnityEventBinder : BindingBase
    {
        [HideInInspector]
        public BindingInfo EventBinding = new BindingBase.BindingInfo() {  BindingName = "event" };
        public UnityEvent eventAction;
        protected object _oldValue;
        protected bool IsInit = false;

        protected void Awake()
        {
            Init();
        }

        public override void Init()
        {
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            _oldValue = null;
            // HandleEvent receives property values, since the filter limits the binding to
            // properties.
            EventBinding.Action = HandleEvent;
            EventBinding.Filters = BindingFilter.Properties;
        }

        public void HandleEvent(object arg)
        {
            // The first non-null value is only recorded, so the event never fires for the initial
            // value; a null argument before then is ignored.
            if (_oldValue == null)
            {
                _oldValue = arg;
                return;
            }
            // The comparison is by reference: two separately boxed ints of 5 differ and fire the
            // event, and a change to null fires and resets _oldValue, so the next value is again
            // only recorded.
            if (_oldValue != arg)
            {
                eventAction.Invoke();
                _oldValue = arg;
            }
        }
    }
 }
