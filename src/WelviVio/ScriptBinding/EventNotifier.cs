/*
 * Forwards Unity engine messages and UI events from a GameObject to a script proxy. Each notifier
 * is its own component for one group of messages, so a GameObject receives only the messages whose
 * notifier is attached. Unity calls each method by name, and the method passes the same arguments
 * on to binder.proxy. AnimatorEventDispatcher runs on animator states instead and reaches the
 * proxy through an AnimatorEventNotifiler on the same GameObject. The UGUI notifiers are found by
 * the EventSystem through the handler interfaces they implement rather than by name.
 */
namespace WelviVio.ScriptBinding
{
    using UnityEngine;
    using UnityEngine.EventSystems;

    /// <summary>
    /// 事件通知器的方法不应该出现static
    /// </summary>
    public abstract class EventNotifier : MonoBehaviour
    {
        /// <summary>
        /// binder, and its proxy, must be assigned before the first message arrives, since every
        /// forwarding method uses both without a check.
        /// </summary>
        public ScriptBehaviourBinder binder;
    }

    #region Physical callbacks

    /// <summary>
    /// Root-motion and IK callbacks, which Unity sends only to GameObjects that have an Animator.
    /// </summary>
    public class AnimatorNotifier : EventNotifier
    {
        protected void OnAnimatorIK(int layerIndex)
        {
            binder.proxy.OnAnimatorIK(layerIndex);
        }

        protected void OnAnimatorMove()
        {
            binder.proxy.OnAnimatorMove();
        }
    }

    /// <summary>
    /// Application focus, pause and quit messages; the bool arguments pass through unchanged.
    /// </summary>
    public class ApplicationNotifier : EventNotifier
    {
        protected void OnApplicationFocus(bool hasFocus)
        {
            binder.proxy.OnApplicationFocus(hasFocus);
        }

        protected void OnApplicationPause(bool hasPause)
        {
            binder.proxy.OnApplicationPause(hasPause);
        }

        protected void OnApplicationQuit()
        {
            binder.proxy.OnApplicationQuit();
        }
    }

    /// <summary>
    /// 2D physics contacts; the Collision2D data is passed on as received.
    /// </summary>
    public class Collision2DNotifier : EventNotifier
    {
        public void OnCollisionEnter2D(Collision2D p)
        {
            binder.proxy.OnCollisionEnter2D(p);
        }

        public void OnCollisionStay2D(Collision2D p)
        {
            binder.proxy.OnCollisionStay2D(p);
        }
        public void OnCollisionExit2D(Collision2D p)
        {
            binder.proxy.OnCollisionExit2D(p);
        }
    }

    /// <summary>
    /// The 3D counterpart of Collision2DNotifier, forwarding enter, stay and exit with the
    /// Collision data.
    /// </summary>
    public class CollisionNotifier : EventNotifier
    {
        public void OnCollisionEnter(Collision p)
        {
            binder.proxy.OnCollisionEnter(p);
        }

        public void OnCollisionStay(Collision p)
        {
            binder.proxy.OnCollisionStay(p);
        }

        public void OnCollisionExit(Collision p)
        {
            binder.proxy.OnCollisionExit(p);
        }
    }

    /// <summary>
    /// Receives the hits that a CharacterController on this GameObject makes while it moves.
    /// </summary>
    public class ControllerColliderNotifier : EventNotifier
    {
        protected void OnControllerColliderHit(ControllerColliderHit p)
        {
            binder.proxy.OnControllerColliderHit(p);
        }
    }

    /// <summary>
    /// Ticks the proxy on the fixed physics step; without UpdateNotifier or LateUpdateNotifier
    /// attached, the proxy gets no per-frame calls.
    /// </summary>
    public class FixedUpdateNotifier : EventNotifier
    {
        protected void FixedUpdate()
        {
            binder.proxy.FixedUpdate();
        }
    }

    public class GizmosNotifier : EventNotifier
    {
    }

    /// <summary>
    /// Passes on the break force of a joint on this GameObject.
    /// </summary>
    public class JointBreakNotifier : EventNotifier
    {
        protected void OnJointBreak(float f)
        {
            binder.proxy.OnJointBreak(f);
        }
    }

    /// <summary>
    /// Forwards the per-frame call that runs after all Update calls.
    /// </summary>
    public class LateUpdateNotifier : EventNotifier
    {
        protected void LateUpdate()
        {
            binder.proxy.LateUpdate();
        }
    }

    public class LevelLoadNotifier : EventNotifier
    {
        public void OnLevelWasLoaded()
        {
            binder.proxy.OnLevelWasLoaded();
        }
    }

    /// <summary>
    /// Mouse messages, which Unity sends only to GameObjects with a collider under the pointer.
    /// </summary>
    public class MouseNotifiler : EventNotifier
    {
        public void OnMouseDown()
        {
            binder.proxy.OnMouseDown();
        }

        public void OnMouseDrag()
        {
            binder.proxy.OnMouseDrag();
        }

        public void OnMouseEnter()
        {
            binder.proxy.OnMouseEnter();
        }

        public void OnMouseExit()
        {
            binder.proxy.OnMouseExit();
        }

        public void OnMouseOver()
        {
            binder.proxy.OnMouseOver();
        }

        public void OnMouseUp()
        {
            binder.proxy.OnMouseUp();
        }

        public void OnMouseUpAsButton()
        {
            binder.proxy.OnMouseUpAsButton();
        }
    }

    /// <summary>
    /// other is the particle system's or the hit collider's GameObject, depending on which of the
    /// two this component sits on.
    /// </summary>
    public class ParticleCollisionNotifier : EventNotifier
    {
        protected void OnParticleCollision(GameObject other)
        {
            binder.proxy.OnParticleCollision(other);
        }
    }

    /// <summary>
    /// Visibility changes are reported per renderer, so this needs a Renderer on the same
    /// GameObject.
    /// </summary>
    public class VisibleNotifier : EventNotifier
    {
        public void OnBecameInvisible()
        {
            binder.proxy.OnBecameInvisible();
        }

        public void OnBecameVisible()
        {
            binder.proxy.OnBecameVisible();
        }
    }

    /// <summary>
    /// Hierarchy changes: the children changed, and the parent is about to change or has changed.
    /// </summary>
    public class TransformChangedNotifier : EventNotifier
    {
        public void OnTransformChildrenChanged()
        {
            binder.proxy.OnTransformChildrenChanged();
        }

        public void OnTransformParentChanged()
        {
            binder.proxy.OnTransformParentChanged();
        }

        public void OnBeforeTransformParentChanged()
        {
            binder.proxy.OnBeforeTransformParentChanged();
        }
    }

    /// <summary>
    /// 2D trigger overlaps, forwarded with the other Collider2D.
    /// </summary>
    public class Trigger2DNotifier : EventNotifier
    {
        public void OnTriggerEnter2D(Collider2D p)
        {
            binder.proxy.OnTriggerEnter2D(p);
        }

        public void OnTriggerStay2D(Collider2D p)
        {
            binder.proxy.OnTriggerStay2D(p);
        }

        public void OnTriggerExit2D(Collider2D p)
        {
            binder.proxy.OnTriggerExit2D(p);
        }
    }

    /// <summary>
    /// 3D trigger overlaps, forwarded with the other Collider.
    /// </summary>
    public class TriggerNotifier : EventNotifier
    {
        public void OnTriggerEnter(Collider p)
        {
            binder.proxy.OnTriggerEnter(p);
        }

        public void OnTriggerStay(Collider p)
        {
            binder.proxy.OnTriggerStay(p);
        }

        public void OnTriggerExit(Collider p)
        {
            binder.proxy.OnTriggerExit(p);
        }
    }

    /// <summary>
    /// Canvas and RectTransform change messages, passed on without arguments.
    /// </summary>
    public class UIBehaviourNotifier : EventNotifier   // not implement OnGUI
    {
        protected void OnCanvasGroupChanged()
        {
            binder.proxy.OnCanvasGroupChanged();
        }

        protected void OnCanvasHierarchyChanged()
        {
            binder.proxy.OnCanvasHierarchyChanged();
        }

        protected void OnDidApplyAnimationProperties()
        {
            binder.proxy.OnDidApplyAnimationProperties();
        }

        protected void OnRectTransformDimensionsChange()
        {
            binder.proxy.OnRectTransformDimensionsChange();
        }
    }

    /// <summary>
    /// Per-frame tick; because it is a separate component, it can be added only where the proxy
    /// needs updates.
    /// </summary>
    public class UpdateNotifier : EventNotifier
    {
        protected void Update()
        {
            binder.proxy.Update();
        }
    }

    /// <summary>
    /// Camera and renderer rendering stages; OnRenderImage passes both textures so the proxy can
    /// write the processed image into dest.
    /// </summary>
    public class RenderNotifier : EventNotifier
    {
        public void OnPreCull()
        {
            binder.proxy.OnPreCull();
        }

        public void OnPreRender()
        {
            binder.proxy.OnPreRender();
        }

        public void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            binder.proxy.OnRenderImage(src, dest);
        }

        public void OnWillRenderObject()
        {
            binder.proxy.OnWillRenderObject();
        }

        public void OnRenderObject()
        {
            binder.proxy.OnRenderObject();
        }

        public void OnPostRender()
        {
            binder.proxy.OnPostRender();
        }
    }

    #endregion

    #region Animation Event

    public class AnimationEventNotifier : EventNotifier
    {
        public void OnKeyFrameI(int p)
        {
            binder.proxy.OnKeyFrameI(p);
        }

        public void OnKeyFrameS(string p1)
        {
            binder.proxy.OnKeyFrameS(p1);
        }
    }

    /// <summary>
    /// A state machine behaviour placed on an Animator state; its serialized action and parameter
    /// values are set in the editor and exposed through the getters, with the hash getters
    /// computing Animator.StringToHash on each call.
    /// </summary>
    public class AnimatorEventDispatcher : StateMachineBehaviour
    {
        [SerializeField]
        private string action = string.Empty;
        [SerializeField]
        private string paramString = string.Empty;
        [SerializeField]
        private int paramInt;
        [SerializeField]
        private float paramFloat;

        AnimatorStateInfo currentStateInfo;

        public string GetParamString()
        {
            return paramString;
        }

        public int GetParamStringHash()
        {
            return Animator.StringToHash(paramString);
        }

        public int GetParamInt()
        {
            return paramInt;
        }

        public string GetAction()
        {
            return action;
        }

        public int GetActionHash()
        {
            return Animator.StringToHash(action);
        }

        public float GetParamFloat()
        {
            return paramFloat;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            // Looks up the notifier on the animator's GameObject every time; without one, the
            // state change is ignored.
            var c = animator.GetComponent<AnimatorEventNotifiler>();
            if (c)
            {
                this.currentStateInfo = stateInfo;
                // Enter and exit both report shortNameHash, so the two hashes match for the same
                // state.
                c.OnAnimatorStateEnter(this, stateInfo.shortNameHash, stateInfo.length);
            }
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var c = animator.GetComponent<AnimatorEventNotifiler>();
            if (c)
            {
                this.currentStateInfo = stateInfo;
                c.OnAnimatorStateExit(this, stateInfo.shortNameHash);
            }
        }
    }

    /// <summary>
    /// Connects AnimatorEventDispatcher, which is not a component on the GameObject, to the
    /// binder's proxy and passes the dispatcher along so its action and parameters can be read.
    /// </summary>
    public class AnimatorEventNotifiler : EventNotifier
    {
        public void OnAnimatorStateEnter(AnimatorEventDispatcher dispatcher, int stateHash, float length)
        {
            binder.proxy.OnAnimatorStateEnter(dispatcher, stateHash, length);
        }

        public void OnAnimatorStateExit(AnimatorEventDispatcher dispatcher, int stateHash)
        {
            binder.proxy.OnAnimatorStateExit(dispatcher, stateHash);
        }
    }

    #endregion


    #region UGUI Event Notifier

    /// <summary>
    /// Navigation move events, delivered by the EventSystem through IMoveHandler.
    /// </summary>
    public class AxisEventNotifier : EventNotifier, IMoveHandler
    {
        public void OnMove(AxisEventData eventData)
        {
            binder.proxy.OnMove(eventData);
        }
    }

    /// <summary>
    /// Selection, submit and cancel events, each routed by the EventSystem through the interface it
    /// implements.
    /// </summary>
    public class BaseEventNotifier : EventNotifier, ICancelHandler, IDeselectHandler, ISelectHandler, ISubmitHandler, IUpdateSelectedHandler
    {
        public void OnCancel(BaseEventData eventData)
        {
            binder.proxy.OnCancel(eventData);
        }

        public void OnDeselect(BaseEventData eventData)
        {
            binder.proxy.OnDeselect(eventData);
        }

        public void OnSelect(BaseEventData eventData)
        {
            binder.proxy.OnSelect(eventData);
        }

        public void OnSubmit(BaseEventData eventData)
        {
            binder.proxy.OnSubmit(eventData);
        }

        /// <summary>
        /// The EventSystem calls this every frame while the object is selected, so the proxy is
        /// called at that rate too.
        /// </summary>
        public void OnUpdateSelected(BaseEventData eventData)
        {
            binder.proxy.OnUpdateSelected(eventData);
        }
    }

    #endregion

}
