// Stand-in for UnityEngine.UI graphics (Graphic, Image, RawImage, Text, Mask, mesh effects, layout, CanvasScaler): state only, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex { public Vector3 position, normal; public Color32 color; public Vector2 uv0, uv1, uv2, uv3; public Vector4 tangent; public static UIVertex simpleVert => new UIVertex { color = Color.white }; }
    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> _verts = new List<UIVertex>(); readonly List<int> _idx = new List<int>();
        public int currentVertCount => _verts.Count;
        public void Clear() { _verts.Clear(); _idx.Clear(); }
        public void PopulateUIVertex(ref UIVertex v, int i) { v = _verts[i]; }
        public void SetUIVertex(UIVertex v, int i) { _verts[i] = v; }
        public void AddVert(UIVertex v) => _verts.Add(v);
        public void AddVert(Vector3 p, Color32 c, Vector2 uv) => _verts.Add(new UIVertex { position = p, color = c, uv0 = uv });
        public void AddTriangle(int a, int b, int c) { _idx.Add(a); _idx.Add(b); _idx.Add(c); }
        public void AddUIVertexStream(List<UIVertex> v, List<int> idx) { int s = _verts.Count; _verts.AddRange(v); foreach (var i in idx) _idx.Add(s + i); }
        public void AddUIVertexTriangleStream(List<UIVertex> v) { foreach (var x in v) { _idx.Add(_verts.Count); _verts.Add(x); } }
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); foreach (var i in _idx) stream.Add(_verts[i]); }
        public void Dispose() { }
    }
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }
    public interface IMeshModifier { void ModifyMesh(VertexHelper vh); }
    public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;
        /// <summary>
        /// Builds a new material on every read, unlike Unity, which hands back one shared default
        /// UI material.
        /// </summary>
        public static Material defaultGraphicMaterial => new Material(Shader.Find("UI/Default"));
        public virtual Color color { get => m_Color; set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material ?? (m_Material = defaultGraphicMaterial); set => m_Material = value; }
        public virtual Texture mainTexture => null;
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>();
        public int depth => transform.GetSiblingIndex();
        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        /// <summary>
        /// Empty here, so setting color, text or sprite schedules no rebuild; in Unity these
        /// register the graphic with the CanvasUpdateRegistry for the next canvas update.
        /// </summary>
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
        public virtual void Rebuild(CanvasUpdate u) { }
        public virtual bool Raycast(Vector2 sp, Camera cam) => raycastTarget;
        /// <summary>A quad over the rect, as a plain graphic draws.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 1, 1);
            vh.AddVert(new Vector3(r.xMin, r.yMin), color, Vector2.zero); vh.AddVert(new Vector3(r.xMin, r.yMax), color, Vector2.up);
            vh.AddVert(new Vector3(r.xMax, r.yMax), color, Vector2.one); vh.AddVert(new Vector3(r.xMax, r.yMin), color, Vector2.right);
            vh.AddTriangle(0, 1, 2); vh.AddTriangle(2, 3, 0);
        }
        /// <summary>Whether the graphic puts anything on the screen (the engine stand-in's ScreenText asks).</summary>
        internal bool DrawsSomething() { var vh = new VertexHelper(); try { OnPopulateMesh(vh); } catch (Exception) { return true; } return vh.currentVertCount > 0; }
        protected virtual void UpdateMaterial() { }
    }
    public abstract class MaskableGraphic : Graphic, IMaterialModifier
    {
        /// <summary>
        /// Returns the material unchanged; in Unity a maskable graphic under a Mask gets a stencil
        /// material here instead.
        /// </summary>
        public virtual Material GetModifiedMaterial(Material m) => m;
    }
    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        [SerializeField] Sprite m_Sprite;
        public Sprite sprite { get => m_Sprite; set { m_Sprite = value; SetAllDirty(); } }
        /// <summary>
        /// Reads and writes go straight to sprite in this stub, whereas Unity keeps a separate
        /// override that is shown in place of sprite while it is set.
        /// </summary>
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type { get; set; }
        public float fillAmount { get => _fill; set => _fill = Mathf.Clamp01(value); }
        float _fill = 1f;
        public override Texture mainTexture => sprite?.texture;
        /// <summary>
        /// Fixed at 100 here; Unity derives it from the sprite's pixels per unit and the canvas
        /// reference value.
        /// </summary>
        public float pixelsPerUnit => 100f;
    }
    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get => m_Texture; set { m_Texture = value; SetMaterialDirty(); } }
        public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
        public override Texture mainTexture => texture;
    }
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set { m_Text = value ?? ""; SetVerticesDirty(); } }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
        public HorizontalWrapMode horizontalOverflow { get; set; }
        /// <summary>
        /// A width estimate of 0.6 × fontSize per character (10 characters at size 14 give 84),
        /// where Unity measures with the font's text generator.
        /// </summary>
        public virtual float preferredWidth => text.Length * fontSize * 0.6f;
        public virtual float preferredHeight => fontSize * 1.2f * (1 + text.Split('\n').Length - 1);
        public float pixelsPerUnit => 1f;
        public override Texture mainTexture => font?.material?.mainTexture;
    }
    public class Mask : UIBehaviour, IMaterialModifier
    {
        public RectTransform rectTransform => transform as RectTransform;
        public Graphic graphic => GetComponent<Graphic>();
        public virtual Material GetModifiedMaterial(Material m) => m;
    }
    public abstract class BaseMeshEffect : UIBehaviour, IMeshModifier
    {
        protected Graphic graphic => GetComponent<Graphic>();
        public abstract void ModifyMesh(VertexHelper vh);
        public virtual void ModifyMesh(Mesh mesh) { }
    }
    public class GraphicRaycaster : EventSystems.BaseRaycaster
    {
    }
    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        protected override void OnEnable() { GetComponent<Canvas>()?.FitScreen(); }
    }

    // ---------- layout ----------
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; }
    }
    public static class DefaultControls
    {
        public struct Resources { public Sprite standard, background, inputField, knob, checkmark, dropdown, mask; }
        public static GameObject CreateImage(Resources r) => new GameObject("Image", typeof(RectTransform), typeof(Image));
    }
}

namespace UnityEngine
{
    public enum HorizontalWrapMode { Wrap, Overflow }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    [Serializable] public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }
}
