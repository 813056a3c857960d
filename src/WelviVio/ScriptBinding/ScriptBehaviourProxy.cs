using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace WelviVio.ScriptBinding
{
    /// <summary>
    /// The proxy ScriptBehaviourBinder.proxyCreator hands out: the binder's script is a plain class
    /// of the game named by scriptName. One instance is made per binder; each bound item goes to the
    /// script's field or property of the item's name, and each callback goes to the script's method
    /// of the same name, when it has one.
    /// </summary>
    public class ScriptBehaviourProxy : IScriptBehaviourProxy
    {
        /// <summary>
        /// Public and non-public instance members only; static members are neither bound nor
        /// called.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly object _script;
        private readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        public ScriptBehaviourProxy(ScriptBehaviourBinder binder)
        {
            // Assembly.GetType needs the namespace-qualified name, and the first assembly that has
            // the type wins. A null scriptName becomes empty, which matches no type.
            Type type = AppDomain.CurrentDomain.GetAssemblies()
                .Select(o => o.GetType(binder.scriptName ?? string.Empty))
                .FirstOrDefault(o => o != null);
            // An unknown script leaves the proxy empty: every callback then does nothing.
            if (type == null)
            {
                Debug.LogError("ScriptBehaviourProxy: no script " + binder.scriptName + " on " + binder.name);
                return;
            }
            // A non-public constructor is allowed, but it must take no parameters, or
            // CreateInstance throws.
            _script = Activator.CreateInstance(type, true);
            if (binder.bindItems == null)
            {
                return;
            }
            foreach (ScriptBindItem item in binder.bindItems)
            {
                // The field is tried first; the property is set only when no field of that name
                // accepts the object. An item that fits neither is skipped.
                FieldInfo field = type.GetField(item.name, Members);
                PropertyInfo property = type.GetProperty(item.name, Members);
                if (field != null && field.FieldType.IsAssignable(item.obj))
                {
                    field.SetValue(_script, item.obj);
                }
                else if (property != null && property.CanWrite && property.PropertyType.IsAssignable(item.obj))
                {
                    // Only a property with a setter is assigned.
                    property.SetValue(_script, item.obj, null);
                }
            }
        }

        /// <summary>
        /// Binder-side factory, to assign to ScriptBehaviourBinder.proxyCreator.
        /// </summary>
        public static IScriptBehaviourProxy Create(ScriptBehaviourBinder binder)
        {
            return new ScriptBehaviourProxy(binder);
        }

        /// <summary>
        /// Called for every forwarded hook; it does nothing while no script instance exists.
        /// </summary>
        private void Call(string name, params object[] args)
        {
            if (_script == null)
            {
                return;
            }
            MethodInfo method;
            if (!_methods.TryGetValue(name, out method))
            {
                // The method is matched by name and parameter count only, so overloads with the
                // same count are not told apart, and the first one found is used.
                method = _script.GetType().GetMethods(Members)
                    .FirstOrDefault(o => o.Name == name && o.GetParameters().Length == args.Length);
                // A miss is cached as null too, so a missing method is looked up only once. The
                // cache is keyed by name alone, so one name must always be called with the same
                // number of arguments.
                _methods[name] = method;
            }
            if (method != null)
            {
                // Reflection wraps an exception thrown by the script in TargetInvocationException.
                method.Invoke(_script, args);
            }
        }

        /// <summary>
        /// The script instance, or null when scriptName named no type.
        /// </summary>
        public object GetScriptHandle() { return _script; }

        /// <summary>
        /// Each hook forwards under its own name. The script's method needs the same parameter
        /// count, and arguments whose types do not fit make Invoke throw.
        /// </summary>
        public void Awake() { Call("Awake"); }
        public void OnEnable() { Call("OnEnable"); }
        public void Start() { Call("Start"); }
        public void OnDisable() { Call("OnDisable"); }
        public void OnDestroy() { Call("OnDestroy"); }
        public void UpdateInEditor() { Call("UpdateInEditor"); }
        /// <summary>
        /// The spawner is passed on unchanged, null included.
        /// </summary>
        public void OnPooledAlloc(Component spawner) { Call("OnPooledAlloc", spawner); }
        public void OnPooledGet() { Call("OnPooledGet"); }
        public void OnPooledRelease() { Call("OnPooledRelease"); }

        public void Update() { Call("Update"); }
        public void FixedUpdate() { Call("FixedUpdate"); }
        public void LateUpdate() { Call("LateUpdate"); }

        public void OnKeyFrameI(int i) { Call("OnKeyFrameI", i); }
        public void OnKeyFrameS(string s) { Call("OnKeyFrameS", s); }
        public void OnAnimatorStateEnter(AnimatorEventDispatcher dispatcher, int stateHash, float length) { Call("OnAnimatorStateEnter", dispatcher, stateHash, length); }
        public void OnAnimatorStateExit(AnimatorEventDispatcher dispatcher, int stateHash) { Call("OnAnimatorStateExit", dispatcher, stateHash); }

        public void OnPointerClick(PointerEventData eventData) { Call("OnPointerClick", eventData); }
        public void OnPointerDown(PointerEventData eventData) { Call("OnPointerDown", eventData); }
        public void OnPointerUp(PointerEventData eventData) { Call("OnPointerUp", eventData); }
        public void OnPointerEnter(PointerEventData eventData) { Call("OnPointerEnter", eventData); }
        public void OnPointerExit(PointerEventData eventData) { Call("OnPointerExit", eventData); }
        public void OnScroll(PointerEventData eventData) { Call("OnScroll", eventData); }
        public void OnInitializePotentialDrag(PointerEventData eventData) { Call("OnInitializePotentialDrag", eventData); }
        public void OnBeginDrag(PointerEventData eventData) { Call("OnBeginDrag", eventData); }
        public void OnDrag(PointerEventData eventData) { Call("OnDrag", eventData); }
        public void OnDrop(PointerEventData eventData) { Call("OnDrop", eventData); }
        public void OnEndDrag(PointerEventData eventData) { Call("OnEndDrag", eventData); }
        public void OnMove(AxisEventData eventData) { Call("OnMove", eventData); }
        public void OnCancel(BaseEventData eventData) { Call("OnCancel", eventData); }
        public void OnDeselect(BaseEventData eventData) { Call("OnDeselect", eventData); }
        public void OnSelect(BaseEventData eventData) { Call("OnSelect", eventData); }
        public void OnSubmit(BaseEventData eventData) { Call("OnSubmit", eventData); }
        public void OnUpdateSelected(BaseEventData eventData) { Call("OnUpdateSelected", eventData); }

        public void OnMouseDown() { Call("OnMouseDown"); }
        public void OnMouseDrag() { Call("OnMouseDrag"); }
        public void OnMouseEnter() { Call("OnMouseEnter"); }
        public void OnMouseExit() { Call("OnMouseExit"); }
        public void OnMouseOver() { Call("OnMouseOver"); }
        public void OnMouseUp() { Call("OnMouseUp"); }
        public void OnMouseUpAsButton() { Call("OnMouseUpAsButton"); }

        public void OnCollisionEnter(Collision p) { Call("OnCollisionEnter", p); }
        public void OnCollisionExit(Collision p) { Call("OnCollisionExit", p); }
        public void OnCollisionStay(Collision p) { Call("OnCollisionStay", p); }
        public void OnTriggerEnter(Collider p) { Call("OnTriggerEnter", p); }
        public void OnTriggerExit(Collider p) { Call("OnTriggerExit", p); }
        public void OnTriggerStay(Collider p) { Call("OnTriggerStay", p); }
        public void OnCollisionStay2D(Collision2D p) { Call("OnCollisionStay2D", p); }
        public void OnCollisionEnter2D(Collision2D p) { Call("OnCollisionEnter2D", p); }
        public void OnCollisionExit2D(Collision2D p) { Call("OnCollisionExit2D", p); }
        public void OnTriggerEnter2D(Collider2D p) { Call("OnTriggerEnter2D", p); }
        public void OnTriggerExit2D(Collider2D p) { Call("OnTriggerExit2D", p); }
        public void OnTriggerStay2D(Collider2D p) { Call("OnTriggerStay2D", p); }
        public void OnJointBreak(float breakForce) { Call("OnJointBreak", breakForce); }

        public void OnDrawGizmos() { Call("OnDrawGizmos"); }
        public void OnDrawGizmosSelected() { Call("OnDrawGizmosSelected"); }
        public void OnGUI() { Call("OnGUI"); }
        public void OnTransformChildrenChanged() { Call("OnTransformChildrenChanged"); }
        public void OnTransformParentChanged() { Call("OnTransformParentChanged"); }
        public void OnLevelWasLoaded() { Call("OnLevelWasLoaded"); }
        public void OnPostRender() { Call("OnPostRender"); }
        public void OnPreCull() { Call("OnPreCull"); }
        public void OnPreRender() { Call("OnPreRender"); }
        public void OnRenderImage(RenderTexture src, RenderTexture dest) { Call("OnRenderImage", src, dest); }
        public void OnRenderObject() { Call("OnRenderObject"); }
        public void OnWillRenderObject() { Call("OnWillRenderObject"); }
        public void OnBecameInvisible() { Call("OnBecameInvisible"); }
        public void OnBecameVisible() { Call("OnBecameVisible"); }
        public void OnParticleCollision(GameObject other) { Call("OnParticleCollision", other); }
        public void OnControllerColliderHit(ControllerColliderHit hit) { Call("OnControllerColliderHit", hit); }
        public void OnApplicationFocus(bool hasFocus) { Call("OnApplicationFocus", hasFocus); }
        public void OnApplicationPause(bool hasPause) { Call("OnApplicationPause", hasPause); }
        public void OnApplicationQuit() { Call("OnApplicationQuit"); }
        public void OnAnimatorIK(int layerIndex) { Call("OnAnimatorIK", layerIndex); }
        public void OnAnimatorMove() { Call("OnAnimatorMove"); }

        public void OnBeforeTransformParentChanged() { Call("OnBeforeTransformParentChanged"); }
        public void OnCanvasGroupChanged() { Call("OnCanvasGroupChanged"); }
        public void OnCanvasHierarchyChanged() { Call("OnCanvasHierarchyChanged"); }
        public void OnDidApplyAnimationProperties() { Call("OnDidApplyAnimationProperties"); }
        public void OnRectTransformDimensionsChange() { Call("OnRectTransformDimensionsChange"); }
    }
}
