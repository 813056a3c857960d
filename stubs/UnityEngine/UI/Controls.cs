// Stand-in for UnityEngine.UI controls (Selectable, Button, Toggle, ToggleGroup, ScrollRect, Dropdown): they react to the pointer events that Engine.Tap and Engine.Drag send.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable] public struct ColorBlock
    {
        public Color normalColor, highlightedColor, pressedColor, disabledColor;
        public float colorMultiplier, fadeDuration;
        /// <summary>
        /// Unity's defaults use light greys for highlighted and pressed and a half-transparent grey
        /// for disabled; these values differ.
        /// </summary>
        public static ColorBlock defaultColorBlock => new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = Color.gray, disabledColor = Color.gray, colorMultiplier = 1, fadeDuration = 0.1f };
    }
    [Serializable] public struct SpriteState { public Sprite highlightedSprite, pressedSprite, disabledSprite, selectedSprite; }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }
        protected enum SelectionState { Normal, Highlighted, Pressed, Disabled }
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set { m_Interactable = value; DoStateTransition(value ? SelectionState.Normal : SelectionState.Disabled, false); } }
        public Graphic targetGraphic { get => m_TargetGraphic; set => m_TargetGraphic = value; }
        public Image image { get => m_TargetGraphic as Image; set => m_TargetGraphic = value; }
        public Transition transition { get; set; } = Transition.ColorTint;
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Animator animator => GetComponent<Animator>();
        protected SelectionState currentSelectionState { get; private set; }
        public virtual bool IsInteractable() => m_Interactable && !GetComponentsInParent<CanvasGroup>().Any(c => c.enabled && !c.interactable);
        /// <summary>
        /// Only records the state and swaps in the disabled sprite; Unity also tints with colors,
        /// swaps sprites for the other states and fires animation triggers.
        /// </summary>
        protected virtual void DoStateTransition(SelectionState state, bool instant)
        {
            currentSelectionState = state;
            if (transition == Transition.SpriteSwap && image != null && state == SelectionState.Disabled && spriteState.disabledSprite != null) image.sprite = spriteState.disabledSprite;
        }
        public virtual void OnPointerDown(PointerEventData e) { if (IsInteractable()) DoStateTransition(SelectionState.Pressed, false); }
        public virtual void OnPointerUp(PointerEventData e) { DoStateTransition(IsInteractable() ? SelectionState.Normal : SelectionState.Disabled, false); }
        /// <summary>
        /// Entering and leaving do nothing here; Unity moves to and from the Highlighted state.
        /// </summary>
        public virtual void OnPointerEnter(PointerEventData e) { }
        public virtual void OnPointerExit(PointerEventData e) { }
        public virtual void Select() { EventSystem.current?.SetSelectedGameObject(gameObject); }
        public virtual void OnSelect(BaseEventData e) { }
        public virtual void OnDeselect(BaseEventData e) { }
        protected override void Awake() { if (m_TargetGraphic == null) m_TargetGraphic = GetComponent<Graphic>(); }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
        public virtual void OnPointerClick(PointerEventData e) { if (e.button == PointerEventData.InputButton.Left) Press(); }
        public virtual void OnSubmit(BaseEventData e) => Press();
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.UnregisterToggle(this); m_Group = value; if (value != null && IsActive()) { value.RegisterToggle(this); if (isOn) value.NotifyToggleOn(this); } }
        }
        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool v) => Set(v, false);
        void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && IsActive())
            {
                if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) { m_IsOn = true; m_Group.NotifyToggleOn(this, notify); }
            }
            if (graphic != null) graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
            if (notify) onValueChanged.Invoke(m_IsOn);
        }
        protected override void OnEnable() { if (m_Group != null) { m_Group.RegisterToggle(this); if (m_IsOn) m_Group.NotifyToggleOn(this, false); } }
        protected override void OnDisable() { m_Group?.UnregisterToggle(this); }
        public virtual void OnPointerClick(PointerEventData e) { if (e.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData e) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        readonly List<Toggle> _toggles = new List<Toggle>();
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        public void RegisterToggle(Toggle t) { if (!_toggles.Contains(t)) _toggles.Add(t); }
        public void UnregisterToggle(Toggle t) => _toggles.Remove(t);
        public void NotifyToggleOn(Toggle t) => NotifyToggleOn(t, true);
        public void NotifyToggleOn(Toggle t, bool notify)
        {
            foreach (var o in _toggles.ToArray()) if (o != t) { if (notify) o.isOn = false; else o.SetIsOnWithoutNotify(false); }
        }
        public bool AnyTogglesOn() => _toggles.Any(t => t.isOn);
    }

    /// <summary>Moves its content with the drag, on the axes it allows, and reports the normalized position.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IScrollHandler
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public Vector2 velocity { get; set; }
        public RectTransform viewRect => viewport != null ? viewport : transform as RectTransform;
        public Vector2 normalizedPosition { get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; } }
        float Range(int axis) => content == null ? 0 : content.rect.size[axis] - viewRect.rect.size[axis];
        public float horizontalNormalizedPosition
        {
            get { float r = Range(0); return r <= 0 ? 0 : Mathf.Clamp01(-content.anchoredPosition.x / r); }
            set { SetNormalized(0, value); }
        }
        public float verticalNormalizedPosition
        {
            get { float r = Range(1); return r <= 0 ? 0 : Mathf.Clamp01(1 - content.anchoredPosition.y / r); }
            set { SetNormalized(1, value); }
        }
        void SetNormalized(int axis, float v)
        {
            if (content == null) return;
            float r = Math.Max(0, Range(axis));
            var p = content.anchoredPosition;
            p[axis] = axis == 0 ? -v * r : (1 - v) * r;
            content.anchoredPosition = p;
            onValueChanged.Invoke(normalizedPosition);
        }
        public virtual void OnInitializePotentialDrag(PointerEventData e) { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData e) { }
        public virtual void OnDrag(PointerEventData e)
        {
            if (content == null || !IsActive()) return;
            var d = e.delta;
            if (!horizontal) d.x = 0;
            if (!vertical) d.y = 0;
            // The delta is added without converting it to content space or clamping it to the
            // viewport, so unlike Unity's default elastic movement the content can be dragged past
            // its ends.
            content.anchoredPosition += d;
            velocity = d / Time.unscaledDeltaTime;
            onValueChanged.Invoke(normalizedPosition);
        }
        /// <summary>
        /// Velocity is cleared, so nothing moves after release; Unity keeps it for inertia by
        /// default.
        /// </summary>
        public virtual void OnEndDrag(PointerEventData e) { velocity = Vector2.zero; }
        /// <summary>
        /// Scroll-wheel input is ignored; Unity scrolls the content.
        /// </summary>
        public virtual void OnScroll(PointerEventData e) { }
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void Rebuild(CanvasUpdate u) { }
    }

    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable] public class OptionData { public string text; public Sprite image; public OptionData() { } public OptionData(string t) { text = t; } public OptionData(Sprite i) { image = i; } public OptionData(string t, Sprite i) { text = t; image = i; } }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        [SerializeField] int m_Value;
        public Text captionText;
        public Text itemText;
        public RectTransform template;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        public int value
        {
            get => m_Value;
            set { var v = Mathf.Clamp(value, 0, Math.Max(0, options.Count - 1)); if (v == m_Value) return; m_Value = v; RefreshShownValue(); onValueChanged.Invoke(v); }
        }
        public void RefreshShownValue() { if (captionText != null) captionText.text = options.Count > m_Value ? options[m_Value].text : ""; }
        public void AddOptions(List<OptionData> o) { options.AddRange(o); RefreshShownValue(); }
        public void AddOptions(List<string> o) { options.AddRange(o.Select(x => new OptionData(x))); RefreshShownValue(); }
        public void AddOptions(List<Sprite> o) { options.AddRange(o.Select(x => new OptionData(x))); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
        protected internal class DropdownItem : MonoBehaviour { public Text text; public Image image; public Toggle toggle; public RectTransform rectTransform => transform as RectTransform; }
        readonly List<DropdownItem> _items = new List<DropdownItem>();
        protected virtual DropdownItem CreateItem(DropdownItem itemTemplate)
        {
            var item = Instantiate(itemTemplate);
            item.transform.SetParent(itemTemplate.transform.parent, false);
            return item;
        }
        /// <summary>Opens the list: one item from the template's DropdownItem for each option.</summary>
        public void Show()
        {
            var itemTemplate = template != null ? template.GetComponentInChildren<DropdownItem>(true) : null;
            if (itemTemplate == null || _items.Count > 0) return;
            foreach (var option in options)
            {
                // Items only get their text; their toggles are not wired, so choosing an item
                // never sets value, and no blocker closes the list as in Unity.
                var item = CreateItem(itemTemplate);
                if (item.text != null) item.text.text = option.text;
                item.gameObject.SetActive(true);
                _items.Add(item);
            }
        }
        public void Hide() { foreach (var item in _items) if (item) Destroy(item.gameObject); _items.Clear(); }
        public virtual void OnPointerClick(PointerEventData e) => Show();
    }
}
