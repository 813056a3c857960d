/*
 * A TKBehaviour that adds itself to the ObjectRegistor registry in Awake when its runtime type
 * carries ObjectRegistAttribute and the registry exists. It removes itself in OnDestroy before the
 * base releases its list. registerState records that the registration happened, and removal is
 * attempted only when it is set.
 */
using UnityEngine;
using WelviVio;

namespace CalvaLor
{
    /// <summary>
    /// 带自动注册功能的TKBehaviour基类
    /// </summary>
    public class TKRegistBehaviour : TKBehaviour
    {
        /// <summary>
        /// True only between a successful AddInstance and the matching RemoveInstance.
        /// </summary>
        protected bool registerState { get; set; }
        protected override void Awake()
        {
            base.Awake();
            this.RegisterToObjectRegistor();
        }


        protected override void OnDestroy()
        {
            // Unregisters before base.OnDestroy releases the auto-release list.
            this.UnRegisterFromObjectRegistor();
            base.OnDestroy();
        }

        /// <summary>
        /// 注册到ObjectRegistor
        /// </summary>
        public void RegisterToObjectRegistor()
        {
            // GetType gives the runtime type, so the attribute must be on the concrete subclass or
            // be found through it.
            if (this.GetType().HasAttribute<ObjectRegistAttribute>() && WelviVio.ObjectRegistor.CmdObjsResistor != null)
            {
                registerState = true;
                WelviVio.ObjectRegistor.CmdObjsResistor.AddInstance(this);
            }
        }

        /// <summary>
        /// 部分回收后的GameObject上依然挂有自己的脚本。经过排查发现UnRegisterFromObjectRegistor
        /// 在没有注册了的时候操作了ObjectRegistor导致自己从ObjectRegistor.CmdObjsResistor.GameObjectToInstances中
        /// 移除这个出发点有问题，通过测试输出log，发现类似cmd01，cmd02，cmd03先后被添加进去GameObjectToInstances，之后
        /// 可能由于销毁场景中的visibleObj时还缺少cmd02，而cmd02被销毁后因为又一次操作了ObjectRegistor才导致之前的cmd01
        /// 及cmd03没有正确销毁，因此加了一个标记，只有自己注册了之后再进行注销才操作
        /// </summary>
        public void UnRegisterFromObjectRegistor()
        {
            if(!registerState)
            {
                return;
            }

            // If the registry is null at this point, registerState stays true and nothing is
            // removed.
            if (this.GetType().HasAttribute<ObjectRegistAttribute>() && WelviVio.ObjectRegistor.CmdObjsResistor != null)
            {
                registerState = false;
                WelviVio.ObjectRegistor.CmdObjsResistor.RemoveInstance(this);
            }
        }
    }
}
