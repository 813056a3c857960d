/*
 * Binds a named command of the command provider to a UI component: BindingContext adds the
 * provider's method to CmdHandler, and Execute, called by subclasses on user input, invokes it.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

namespace WelviVio
{
    /// <summary>
    /// 指令绑定器，绑定ViewModel 指令
    /// </summary>
    public class CammandBinder : BindingBase
    {
        /// <summary>
        /// 绑定消息
        /// </summary>
        [HideInInspector]
        public BindingInfo CmdBinding = new BindingInfo() { BindingName = "Cammand" };

        protected bool IsInit = false;

        /// <summary> 
        /// 指令绑定方法  在BindingContext 里面赋值
        /// </summary>
        private Cammand _CmdHandler;
        /// <summary>
        /// The event wrapper lets BindingContext add and remove handlers while only this class can
        /// invoke them.
        /// </summary>
        public event Cammand CmdHandler
        {
            add { _CmdHandler += value; }
            remove { _CmdHandler -= value; }
        }

        public string Cammand
        {
            // The member name chosen in CmdBinding is the key GetCammand matches against
            // CmdAttribute names.
            get { return CmdBinding.MemberName; }
        }

        protected void Awake()
        {
            Init();
        }

        /// <summary>
        /// 绑定初始化
        /// </summary>
        public override void Init()
        {
            // Init runs at most once, whether reached from Awake or called earlier by other code,
            // so repeated calls never reset the binding.
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            // 属性
            CmdBinding.Action = null;
            CmdBinding.Filters = BindingFilter.Commands;
        }
        
        /// <summary>
        /// 触发事件，由子类通过回调监听时间进入
        /// </summary>

        public virtual void Execute()
        {
            // 执行命令
            if (_CmdHandler != null)
            {
                _CmdHandler();
            }
        }

        /// <summary>
        /// 由于是指令类型并不处理该消息
        /// </summary>
        /// <param name="m"></param>

        public override void OnBindingMessage(ObservableMessage m)
        {
            
        }

        public virtual void OnDestroy()
        {
            // Dropping all handlers releases the delegates, which hold references to the provider.
            _CmdHandler = null;
        }
    }
}
