using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// 绑定器基类
    /// A binder holds one or more BindingInfo fields; each names a model member. When the model
    /// broadcasts that member, or when a model is set, the binding's Action receives the value.
    /// </summary>
    public abstract class BindingBase : MonoBehaviour, IBindingElement
    {
        /// <summary>
        /// 绑定信息
        /// </summary>
        [Serializable]
        public class BindingInfo
        {
            /// <summary>
            /// Label of this binding within its binder (e.g. "Cammand", "event").
            /// </summary>
            public string BindingName;

            /// <summary>
            /// The model member bound, chosen in the view.
            /// </summary>
            [SerializeField]
            private string memberName;

            public string MemberName
            {
                get { return memberName; }
            }

            /// <summary>
            /// Receives the member's value; set by the binder's Init, never serialized.
            /// </summary>
            public Action<object> Action { get; set; }

            /// <summary>
            /// Which model members the binding may be given (commands or properties).
            /// </summary>
            public BindingFilter Filters { get; set; }
        }

        private IObservableModel _model;

        private List<BindingInfo> _bindings;

        /// <summary>
        /// The BindingInfo fields of this binder, gathered on first use.
        /// </summary>
        protected List<BindingInfo> Bindings
        {
            get
            {
                if (_bindings == null)
                {
                    _bindings = new List<BindingInfo>();
                    FieldInfo[] fields = GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
                    for (int i = 0; i < fields.Length; i++)
                    {
                        if (fields[i].FieldType == typeof(BindingInfo) && fields[i].GetValue(this) != null)
                        {
                            _bindings.Add((BindingInfo)fields[i].GetValue(this));
                        }
                    }
                }
                return _bindings;
            }
        }

        /// <summary>
        /// 绑定的数据对象；BindingContext 设置
        /// Setting a model hands each binding the member's current value.
        /// </summary>
        public IObservableModel Model
        {
            get { return _model; }
            set
            {
                _model = value;
                if (_model == null)
                {
                    return;
                }
                for (int i = 0; i < Bindings.Count; i++)
                {
                    BindingInfo info = Bindings[i];
                    if (info.Action != null && !string.IsNullOrEmpty(info.MemberName))
                    {
                        info.Action(_model.GetValue(info.MemberName));
                    }
                }
            }
        }

        /// <summary>
        /// 绑定初始化：设置各 BindingInfo 的 Action 与 Filters
        /// </summary>
        public virtual void Init()
        {
        }

        /// <summary>
        /// 响应数据变化：消息名与绑定成员相同时调用其 Action
        /// </summary>
        public virtual void OnBindingMessage(ObservableMessage message)
        {
            for (int i = 0; i < Bindings.Count; i++)
            {
                BindingInfo info = Bindings[i];
                if (info.Action != null && info.MemberName == message.Name)
                {
                    info.Action(message.Value);
                }
            }
        }
    }
}
