// Stand-in for UnityEngine.EventSystems: the event system, pointer data, handler interfaces, ExecuteEvents, and a raycast that picks the top-most active raycast-target Graphic under a screen point.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData e); }
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData e); }
    public interface IUpdateSelectedHandler : IEventSystemHandler { void OnUpdateSelected(BaseEventData e); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData e); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData e); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData e); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData e); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData e); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem es) { eventSystem = es; }
        public EventSystem eventSystem { get; }
        public BaseInputModule currentInputModule => eventSystem?.currentInputModule;
        public virtual void Reset() { }
    }
    public class AxisEventData : BaseEventData { public AxisEventData(EventSystem es) : base(es) { } public Vector2 moveVector; }
    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance, index;
        public int depth, sortingLayer, sortingOrder;
        public Vector3 worldPosition, worldNormal;
        public Vector2 screenPosition;
        public bool isValid => gameObject != null;
        public void Clear() { this = default; }
    }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }
        public PointerEventData(EventSystem es) : base(es) { }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public bool eligibleForClick { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }
        /// <summary>
        /// Always null in this stub, whereas Unity returns the eventCamera of the raycaster module
        /// that produced pointerPressRaycast.
        /// </summary>
        public Camera pressEventCamera => null;
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnBeforeTransformParentChanged() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
        protected virtual void OnCanvasHierarchyChanged() { }
        protected virtual void Reset() { }
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();
        protected override void OnEnable() { current = this; }
        protected override void OnDisable() { if (current == this) current = null; }
        /// <summary>
        /// Both overloads do nothing here, whereas Unity records the selected object and sends
        /// deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject go) { }
        public void SetSelectedGameObject(GameObject go, BaseEventData d) { }
        /// <summary>
        /// Unlike Unity, no registered raycasters are asked and nothing is sorted by them; each
        /// result carries only gameObject and screenPosition, so module stays null and distance,
        /// depth and the sorting fields stay zero.
        /// </summary>
        public void RaycastAll(PointerEventData data, List<RaycastResult> results)
        {
            results.Clear();
            results.AddRange(Hits(data.position).Select(g => new RaycastResult { gameObject = g, screenPosition = data.position }));
        }

        /// <summary>Raycast-target Graphics under the point, top-most (last drawn) first.</summary>
        internal static List<GameObject> Hits(Vector2 screen)
        {
            var hits = new List<GameObject>();
            foreach (var go in Engine.AllGameObjects())
            {
                if (!go._inScene || !go.activeInHierarchy || !(go.transform is RectTransform rt)) continue;
                var g = go.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget) continue;
                if (go.GetComponentsInParent<CanvasGroup>().Any(c => c.enabled && !c.blocksRaycasts)) continue;
                var c = new Vector3[4]; rt.GetWorldCorners(c);
                float x0 = Math.Min(c[0].x, c[2].x), x1 = Math.Max(c[0].x, c[2].x), y0 = Math.Min(c[0].y, c[2].y), y1 = Math.Max(c[0].y, c[2].y);
                // The screen point is compared straight against world corners with no camera
                // projection, unlike Unity's Graphic raycast, which maps the rect through the
                // canvas camera.
                if (screen.x >= x0 && screen.x <= x1 && screen.y >= y0 && screen.y <= y1) hits.Add(go);
            }
            hits.Reverse();
            return hits;
        }
        internal static GameObject RaycastTop(Vector2 screen) => Hits(screen).FirstOrDefault();
    }
    public abstract class BaseInputModule : UIBehaviour { }
    public class StandaloneInputModule : BaseInputModule { }
    public abstract class BaseRaycaster : UIBehaviour
    {
        /// <summary>
        /// An empty virtual that appends nothing, whereas in Unity Raycast is abstract and each
        /// raycaster fills the list.
        /// </summary>
        public virtual void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList) { }
    }
    public class PhysicsRaycaster : BaseRaycaster { }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);
        public static EventFunction<IPointerDownHandler> pointerDownHandler => (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler => (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler => (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IBeginDragHandler> beginDragHandler => (h, d) => h.OnBeginDrag((PointerEventData)d);
        public static EventFunction<IDragHandler> dragHandler => (h, d) => h.OnDrag((PointerEventData)d);
        public static EventFunction<IEndDragHandler> endDragHandler => (h, d) => h.OnEndDrag((PointerEventData)d);

        static IEnumerable<T> Handlers<T>(GameObject go) where T : IEventSystemHandler =>
            go == null || !go.activeInHierarchy ? Enumerable.Empty<T>() : go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);
        public static bool Execute<T>(GameObject target, BaseEventData data, EventFunction<T> f) where T : IEventSystemHandler
        {
            var hs = Handlers<T>(target).ToList();
            foreach (var h in hs)
            {
                try { f(h, data); }
                catch (Exception e) { Debug.LogException(e); }
            }
            return hs.Count > 0;
        }
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData data, EventFunction<T> f) where T : IEventSystemHandler
        {
            for (var t = root?.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, data, f)) return t.gameObject;
            return null;
        }
        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler => Handlers<T>(go).Any();
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (var t = root?.transform; t != null; t = t.parent) if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
            return null;
        }
    }
}
