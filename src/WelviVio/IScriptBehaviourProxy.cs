/*
 * Declares an object that receives Unity engine messages by name: lifecycle calls, per-frame
 * updates, pointer and navigation events, physics contacts, rendering, application state and UI
 * layout changes. It also has pooling and animation hooks. Its method names and parameters match
 * Unity's MonoBehaviour messages and EventSystems handler methods, so a component can pass each
 * call it receives straight through.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelviVio
{
    namespace ScriptBinding
    {
        public interface IScriptBehaviourProxy
        {
            /// <summary>
            /// Returns the object behind the proxy as a plain object, so callers must cast it to
            /// the type they expect.
            /// </summary>
            object GetScriptHandle();

            #region Unity

            void Awake();

            void OnEnable();

            void Start();

            void OnDisable();

            void OnDestroy();

            /// <summary>
            /// This is not a Unity message, so whatever drives the proxy in the editor has to call
            /// it itself.
            /// </summary>
            void UpdateInEditor();

            /// <summary>
            /// The pooling hooks are not Unity messages either; OnPooledAlloc receives the
            /// component that spawned the object.
            /// </summary>
            void OnPooledAlloc(Component spawner);
            void OnPooledGet();
            void OnPooledRelease();

            #endregion

            #region Update

            /// <summary>
            /// Update runs once per rendered frame; FixedUpdate runs on the fixed physics timestep,
            /// possibly several times or not at all in a frame; LateUpdate runs after every Update.
            /// </summary>
            void Update();

            void FixedUpdate();

            void LateUpdate();

            #endregion 

            #region AnimationEvent

            /// <summary>
            /// These overloads cover keyframe events that carry an int or a string argument.
            /// </summary>
            void OnKeyFrameI(int i);
            void OnKeyFrameS(string s);
            /// <summary>
            /// Enter receives the state hash and a length, while exit receives only the hash.
            /// </summary>
            void OnAnimatorStateEnter(AnimatorEventDispatcher dispatcher, int stateHash, float length);
            void OnAnimatorStateExit(AnimatorEventDispatcher dispatcher, int stateHash);

            #endregion

            #region IEvent

            /// <summary>
            /// These mirror the EventSystems handler interfaces, so each takes the same event data
            /// type the event system passes for that callback.
            /// </summary>
            void OnPointerClick(PointerEventData eventData);
            void OnPointerDown(PointerEventData eventData);
            void OnPointerUp(PointerEventData eventData);
            void OnPointerEnter(PointerEventData eventData);
            void OnPointerExit(PointerEventData eventData);
            void OnScroll(PointerEventData eventData);
            void OnInitializePotentialDrag(PointerEventData eventData);
            void OnBeginDrag(PointerEventData eventData);
            void OnDrag(PointerEventData eventData);
            void OnDrop(PointerEventData eventData);
            void OnEndDrag(PointerEventData eventData);
            void OnMove(AxisEventData eventData);
            void OnCancel(BaseEventData eventData);
            void OnDeselect(BaseEventData eventData);
            void OnSelect(BaseEventData eventData);
            void OnSubmit(BaseEventData eventData);
            void OnUpdateSelected(BaseEventData eventData);

            /// <summary>
            /// These are legacy mouse messages, which Unity sends for colliders under the mouse,
            /// separate from the event system.
            /// </summary>
            void OnMouseDown();
            void OnMouseDrag();
            void OnMouseEnter();
            void OnMouseExit();
            void OnMouseOver();
            void OnMouseUp();
            void OnMouseUpAsButton();

            void OnCollisionEnter(Collision p);
            void OnCollisionExit(Collision p);
            void OnCollisionStay(Collision p);

            void OnTriggerEnter(Collider p);
            void OnTriggerExit(Collider p);
            void OnTriggerStay(Collider p);

            /// <summary>
            /// The 2D variants take Collision2D and Collider2D, which only 2D physics delivers.
            /// </summary>
            void OnCollisionStay2D(Collision2D p);
            void OnCollisionEnter2D(Collision2D p);
            void OnCollisionExit2D(Collision2D p);

            void OnTriggerEnter2D(Collider2D p);
            void OnTriggerExit2D(Collider2D p);
            void OnTriggerStay2D(Collider2D p);

            void OnJointBreak(float breakForce);

            void OnDrawGizmos();
            void OnDrawGizmosSelected();

            void OnGUI();

            void OnTransformChildrenChanged();
            void OnTransformParentChanged();

            void OnLevelWasLoaded();

            void OnPostRender();
            void OnPreCull();
            void OnPreRender();

            void OnRenderImage(RenderTexture src, RenderTexture dest);
            void OnRenderObject();
            void OnWillRenderObject();

            void OnBecameInvisible();
            void OnBecameVisible();

            void OnParticleCollision(GameObject other);
            void OnControllerColliderHit(ControllerColliderHit hit);

            /// <summary>
            /// Each takes a flag: true when focus is gained or the application pauses, false when
            /// focus is lost or it resumes.
            /// </summary>
            void OnApplicationFocus(bool hasFocus);
            void OnApplicationPause(bool hasPause);
            void OnApplicationQuit();

            void OnAnimatorIK(int layerIndex);
            void OnAnimatorMove();
            #endregion

            #region UIEvent

            void OnBeforeTransformParentChanged();
            void OnCanvasGroupChanged();
            void OnCanvasHierarchyChanged();
            void OnDidApplyAnimationProperties();
            void OnRectTransformDimensionsChange();

            #endregion
        }
    }
}
