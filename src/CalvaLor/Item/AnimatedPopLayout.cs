/*
 * Lets a dialog delay its own release by DisposeDelay seconds so a disappear animation can play
 * before the base PopLayout release runs. dispose first invokes the one-shot delegate set through
 * SetDisposeAnimateDelegate. It then releases at once if there is no delay, the content has not
 * been created, the prefab is inactive, or no usable stage exists. Otherwise it starts a waiting
 * coroutine, hosted on the current stage for ordinary dialogs or on SystemManager for system
 * dialogs. DisposeImmediate goes straight to the base release.
 */
using System;
using System.Collections;
using CalvaLor.Item;
using UnityEngine;
using WelviVio;

namespace CalvaLor.Item
{
    /// <summary>
    /// 自食其力

    /// 外部传入一个 Animator 引用，PopLayout 在释放自己之前，自动播放该对话框的 disappear 动画。
    ///  此时，逻辑层面上已经不可见，不允许操作当前对话框。

    /// 动画播放完之后，执行实际的释放逻辑。
    /// 如果播放动画过程中，需要释放外部引用，请于 dispose() 之前的时刻，先使用 SetDisposeAnimateDelegate() 
    /// 传递释放引用的回调函数。
    /// 
    /// 如果需要立刻释放对话框本身，可以调用 DisposeImmediate(), 此时播放动画不受此方法控制。
    /// 
    /// 动画播放极端情形下，可以使用此类发带计时器机制，使得对话框在一个固定的最大时间内肯定释放。
    ///  设置 DisposeDelay 延迟属性，以秒作为单位。
    /// </summary>
    [WelviVio.ObjectRegist]
    public class AnimatedPopLayout : PopLayout
    {
        public AnimatedPopLayout(bool mode = true, bool isSystemDialog = false)
            : base(mode, isSystemDialog)
        {
        }

        public AnimatedPopLayout(string assetBundle, string resName, string id,bool mode, bool isSystemDialog = false)
            : base(assetBundle, resName, id, mode, isSystemDialog)
        {
        }

        /// <summary>
        /// Seconds to wait before the real release; the default of 0, or any negative value, makes
        /// dispose release at once.
        /// </summary>
        public float DisposeDelay
        {
            get; set;
        }

        /// <summary>
        /// One-shot: it is cleared right after being invoked, so a later dispose call does not run
        /// it again.
        /// </summary>
        System.Action _disposeAnimateDelegate = null;

        /// <summary>
        /// 释放之前，播放动画的时候，如果需要同时释放对话框涉及的引用，设置此回调函数，
        /// 在动画播放开始的时候，自动回调释放。
		/// 此方法仅仅能设置一次，始终保持pop释放之前的时刻调用。
        /// </summary>
        /// <param name="theDelegate"></param>
        public void SetDisposeAnimateDelegate(Action theDelegate)
        {
            // Replaces any earlier delegate; only the last one set is invoked.
            _disposeAnimateDelegate = theDelegate;
        }

        public override void dispose()
        {
            if (_disposeAnimateDelegate != null)
            {
                _disposeAnimateDelegate();
                _disposeAnimateDelegate = null;
            }

            // 如果没有设置延迟释放，则立刻释放
            if (DisposeDelay <= 0f)
            {
                DisposeImmediate();
            }
            else // 否则延迟释放
            {
                // Holder is assigned only inside the content-created callback, so a null Holder
                // means the content never arrived and there is nothing to animate.
                if( Holder == null)
                {
                    DisposeImmediate();
                    return;
                }

                // If the prefab is inactive in the hierarchy, nothing can animate, so the release
                // happens at once.
                if(prefab_GameObject.activeInHierarchy)
                {
                    // The alpha mask's dispose action runs when the delay starts, not when the
                    // release finally happens.
                    if (isAlphaMask == true) {
						AlphaBackGroundUtil.AlphaMaskDisposeAct (this);
					}

                    // Unity refuses to start a coroutine on a disabled or inactive behaviour, so a
                    // stage that cannot host the wait falls back to immediate release.
                    if (!IsSystemDialog)
                    {
                        BaseStage stage = null;
                        var sr = Services.GetService<IStageRunner>() as StageRunner;
                        if (sr != null && sr.CurrentStage != null)
                        {
                            stage = sr.CurrentStage as BaseStage;
                        }
                        if (stage != null 
                            && stage.enabled == true 
                            && stage.gameObject.activeInHierarchy == true)
                        {
                            stage.StartCoroutine(this.delayDispose());
                        }
                        else
                        {
                            DisposeImmediate();
                        }
                    }
                    else
                    {
                        // System dialogs are not tied to a stage, so the SystemManager instance
                        // hosts their wait.
                        SystemManager.getInstance().StartCoroutine(this.delayDispose());
                    }
                }
                else
                {
                    DisposeImmediate();
                }
                
            }

        }


        /// <summary>
        /// Until this finishes, the layout stays in its PopManager list and IsDisposed stays false,
        /// because only base.dispose unregisters it. Example: DisposeDelay 0.3 means release after
        /// 0.3 s of scaled game time.
        /// </summary>
        IEnumerator delayDispose()
        {
            yield return new WaitForSeconds(DisposeDelay);
            DisposeImmediate();
        }


        /// <summary>
        /// Skips both the delay and the animate delegate. Use it when the dialog must go away at
        /// once.
        /// </summary>
        public void DisposeImmediate()
        {
            base.dispose();
        }


    }
}
