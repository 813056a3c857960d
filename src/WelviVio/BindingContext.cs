/*
 * Hosts a set of binding components and broadcasts one observable model and one command provider
 * to them. Public model and command-provider types are found by reflection once and cached in
 * static arrays shared by every instance, which the name fields and GetDataType/GetCmdType look
 * up. Assigning Model moves the ObserverList subscription from the old model to the new one and
 * pushes the model to each binder in BinderLst; model messages then flow through
 * RelayBindingUpdate to those binders. Assigning CmdProvider unhooks the old provider's command
 * methods from the command binders collected in Awake and hooks the new provider's methods in
 * their place.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;
using UnityEngine.EventSystems;

namespace WelviVio
{    
    /// <summary>
    /// 在启动加载时检测程序集中的ModelType
    /// 初始化NameSpace列表
    /// 初始化ModelType列表
    /// 加载绑定组件
    /// 这是绑定的宿主
    /// 所谓的Binding Context就是用来广播一个数据对象给它内部包含的binding
    /// 使用时，先设定BindingContext的Model属性
    /// </summary>
    [AddComponentMenu("FennoDor/Databinding/BindingContext")]
    [ExecuteInEditMode]
    public class BindingContext : MonoBehaviour, IBindingElement
    {
        /// <summary>
        /// All three arrays are filled together on first access through RefreshAssembly and never
        /// rebuilt, so assemblies loaded later are not scanned.
        /// </summary>
        private static Assembly[] _assemblies;
        private static Type[] _modelTypes;
        private static string[] _namespaces;

        /// <summary>
        /// Each accessor triggers the one-time scan first, so callers never receive the unfilled
        /// null arrays.
        /// </summary>
        public static Assembly[] Assemblies
        {
            get { RefreshAssembly(); return _assemblies; }
        }
        public static Type[] ModelTypes
        {
            get { RefreshAssembly(); return _modelTypes; }
        }
        public static string[] NameSpaces
        {
            get { RefreshAssembly(); return _namespaces; }
        }

        /// <summary>
        /// 共享的程序集缓存策略
        /// </summary>
        private static void RefreshAssembly()
        {
            // Only _assemblies is tested; the other two arrays are always assigned in the same
            // pass, so they are non-null whenever it is.
            if (_assemblies == null)
            {
                // Emitted assemblies, which have no location, and assemblies whose location
                // contains "Editor" are dropped, so editor-only types never appear as model or
                // command types.
                _assemblies = AppDomain.CurrentDomain.GetAssemblies()
                    .Where(o => !o.IsDynamic && !o.Location.Contains("Editor"))         //识别一个编辑器程序集
                    .OrderBy(o => o.FullName)
                    .ToArray();

                // Keeps public types that implement either interface, so one array serves both
                // models and command providers; GetDataType and GetCmdType narrow it again by
                // interface.
                _modelTypes = _assemblies
                    .SelectMany(o => o.GetTypes())
                    .Where(o => o.IsPublic && (typeof(IObservableModel).IsAssignableFrom(o) || typeof(ICammandProvider).IsAssignableFrom(o)))     //是ModelType
                    .OrderBy(o => o.Name)
                    .ToArray();

                // Sorting before Distinct keeps the names in order, since Distinct preserves
                // first-seen order; a type in the global namespace contributes a null entry.
                _namespaces = _modelTypes
                    .Select(o => o.Namespace)
                    .OrderBy(o => o)
                    .Distinct()
                    .ToArray();
            }
        }

        public Type GetDataType()
        {
            // Returns null when no cached type has the stored full name, or when the match is only
            // a command provider.
            return ModelTypes.FirstOrDefault(o => o.FullName == ModelFullName && typeof(IObservableModel).IsAssignableFrom(o));
        }

        public Type GetCmdType()
        {
            return ModelTypes.FirstOrDefault(o => o.FullName == CmdFullName && typeof(ICammandProvider).IsAssignableFrom(o));
        }

        [HideInInspector]
        public string ModelNamespace;

        [HideInInspector]
        public string ModelFullName;

        [HideInInspector]
        public string ModelType;
        
        [HideInInspector]
        public string CmdFullName;

        [HideInInspector]
        public string CmdTypeName;

        private Type _dataType;
        public Type DataType
        {
            get { return _dataType; }
            // The name fields are only overwritten for a non-null type, so assigning null keeps
            // the last names and GetDataType can still resolve the earlier type.
            set 
            {
                if (_dataType == value)
                    return;
                _dataType = value;
                if (value != null)
                {
                    ModelType = value.Name;
                    ModelFullName = value.FullName;
                    ModelNamespace = value.Namespace;
                }
            }
        }

        private Type _cmdType;
        public Type CmdType
        {
            get { return _cmdType; }
            set
            {
                if (_cmdType == value)
                    return;
                _cmdType = value;
                if (value != null)
                {
                    CmdTypeName = value.Name;
                    CmdFullName = value.FullName;
                }
            }
        }

        private IObservableModel _BindingModel;

        /// <summary>
        /// 绑定上下文
        /// </summary>
        public IObservableModel Model
        {
            get { return _BindingModel; }
            set
            {
                // The old model is detached first: dropping the ObserverList handler stops its
                // messages reaching this context, and clearing each binder's Model leaves no
                // binder tied to it.
                if (_BindingModel != null)
                {
                    _BindingModel.ObserverList -= RelayBindingUpdate;
                    // Iterates a copy, so the loop is unaffected if a binder changes BinderLst
                    // while its Model is being set; null slots are skipped.
                    BindingBase[] tmpList = BinderLst.ToArray();                              //绑定内容变化时清空Binding
                    for (int i = 0; i < tmpList.Length; i++)
                    {
                        if (tmpList[i] == null)
                        {
                            continue;
                        }
                        tmpList[i].Model = null;
                    }
                }
                _BindingModel = value;
                // DataType follows the runtime type of the assigned model, which also refreshes
                // the stored name fields.
                DataType = _BindingModel != null ? _BindingModel.GetType() : null;

                if (_BindingModel != null)
                {
                    _BindingModel.ObserverList += RelayBindingUpdate;            //列表加入的是处理各类型binder的函数
                    BindingBase[] tmpList = BinderLst.ToArray();
                    for (int i = 0; i < tmpList.Length; i++)
                    {
                        if (tmpList[i] == null)
                        {
                            continue;
                        }
                        tmpList[i].Model = _BindingModel;
                    }
                }
            }
        }
        private ICammandProvider _CmdProvider;
        public ICammandProvider CmdProvider
        {
            get { return _CmdProvider; }
            // Order matters: OnCmdProviderRemove reads the field, so it must run before the field
            // is replaced, and OnCmdProviderSet must run after.
            set
            {
                OnCmdProviderRemove();
                _CmdProvider = value;
                OnCmdProviderSet();
                CmdType = _CmdProvider != null ? _CmdProvider.GetType() : null;
            }
        }

        //绑定组件
        public List<BindingBase> BinderLst;

        //指令组件
        private List<CammandBinder> CmdBinderLst = null;

        /// <summary>
        /// 初始化
        /// </summary>
        protected void Awake()
        {
            // CmdBinderLst is built only here from the command binders present in BinderLst at
            // Awake; binders added later are never given commands, and CmdProvider must be
            // assigned after Awake because the helpers below use this list.
            CmdBinderLst = new List<CammandBinder>();
            
            for (int i = 0; i < BinderLst.Count; i++)
            {
                if (BinderLst[i] != null &&  BinderLst[i] is CammandBinder)
                {
                    CmdBinderLst.Add(BinderLst[i] as CammandBinder);
                }
            }
        }

        protected void OnDestroy()
        {
            // Unsubscribes from the model so it stops calling into a destroyed component.
            if (_BindingModel != null)
            {
                _BindingModel.ObserverList -= RelayBindingUpdate;
            }
        }

        /// <summary>
        /// 通过Context 传递的更新函数
        /// </summary>
        public void RelayBindingUpdate(ObservableMessage message)
        {
            // Forwards each model message to every non-null binder in list order; each binder
            // decides in its own OnBindingMessage whether the message applies.
            for (int i = 0; i < BinderLst.Count; i++)
            {
                if (BinderLst[i]== null)
                {
                    continue;
                }
                BinderLst[i].OnBindingMessage(message);
            }
        }

        /// <summary>
        /// 响应绑定信息刷新消息
        /// </summary>
        /// <param name="message"></param>
        public void OnBindingMessage(ObservableMessage message)
        {
            
        }

        /// <summary>
        /// 解除当前Provider与指令组件的绑定
        /// </summary>
        private void OnCmdProviderRemove()
        {
            if (_CmdProvider == null)
            {
                return;
            }
            for (int i = 0; i < CmdBinderLst.Count; i++)
            {
                // GetCammand builds a new delegate on each call, but delegates bound to the same
                // target and method compare equal, so this removes the handler added in
                // OnCmdProviderSet; a null result from an unmatched name makes the removal a
                // no-op.
                CmdBinderLst[i].CmdHandler  -= _CmdProvider.GetCammand(CmdBinderLst[i].Cammand);
            }
        }

        /// <summary>
        /// 将当前Provider的指令绑定到指令组件
        /// </summary>
        private void OnCmdProviderSet()
        {
            if (_CmdProvider == null)
            {
                return;
            }
            for (int i = 0; i < CmdBinderLst.Count; i++)
            {
                // Each binder's Cammand name is resolved on the current provider; if no method
                // carries that name, null is added and the binder's event stays unchanged.
                CmdBinderLst[i].CmdHandler += _CmdProvider.GetCammand(CmdBinderLst[i].Cammand);                //和EventHandler一样了
            }
        }
    }
}
