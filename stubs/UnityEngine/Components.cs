// Stand-in for Unity's built-in components: Camera, renderers, Canvas, audio, animation and 2D physics; they keep their state, nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    /// <summary>An orthographic camera mapping the screen onto the world around its position.</summary>
    public class Camera : Behaviour
    {
        static Camera _main;
        public static Camera main
        {
            get
            {
                if (!_main || !_main.gameObject.activeInHierarchy || _main.tag != "MainCamera")
                    _main = Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.CompareTag("MainCamera"));
                return _main;
            }
        }
        /// <summary>
        /// Unity gives the camera that is rendering right now, or null outside rendering; here it
        /// is always the main camera.
        /// </summary>
        public static Camera current => main;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>();
        internal static void ResetState() { _main = null; }
        /// <summary>
        /// A camera added in Unity starts in perspective with an orthographicSize of 5; here it
        /// starts orthographic with 568.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 568f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.SolidColor;
        public Color backgroundColor { get; set; } = Color.black;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        /// <summary>
        /// Always the whole screen, and the setter is ignored; in Unity it follows rect and can be
        /// set.
        /// </summary>
        public Rect pixelRect { get => new Rect(0, 0, Screen.width, Screen.height); set { } }
        /// <summary>
        /// Taken once from the screen size when the camera is made, while Unity recomputes it when
        /// the screen or rect changes.
        /// </summary>
        public float aspect { get; set; } = Screen.width / (float)Screen.height;
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        /// <summary>
        /// Always maps as an unrotated orthographic camera looking along +z, whatever orthographic,
        /// fieldOfView or the rotation hold, where Unity applies the full projection; with
        /// orthographicSize 568 and a 1136-pixel-high screen one pixel is one world unit.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            var p = transform.position;
            return new Vector3(p.x + (s.x - Screen.width / 2f) * UnitsPerPixel, p.y + (s.y - Screen.height / 2f) * UnitsPerPixel, p.z + s.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var p = transform.position;
            return new Vector3((w.x - p.x) / UnitsPerPixel + Screen.width / 2f, (w.y - p.y) / UnitsPerPixel + Screen.height / 2f, w.z - p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v) => ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z));
        public Vector3 WorldToViewportPoint(Vector3 w) { var s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ScreenToViewportPoint(Vector3 s) => new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
        public void Render() { }
        public void RenderDontRestore() { }
        /// <summary>
        /// Copies only these three settings; Unity's CopyFrom copies all of the other camera's
        /// settings.
        /// </summary>
        public void CopyFrom(Camera c) { orthographic = c.orthographic; orthographicSize = c.orthographicSize; cullingMask = c.cullingMask; }
    }

    public class Renderer : Component
    {
        bool _enabled = true;
        Material[] _materials = { new Material((Shader)null) };
        public bool enabled { get => _enabled; set => _enabled = value; }
        /// <summary>
        /// Unity counts a renderer visible only when some camera sees it; here enabled and active
        /// is enough.
        /// </summary>
        public bool isVisible => _enabled && gameObject.activeInHierarchy;
        /// <summary>
        /// Unity's material gives this renderer its own copy of the shared material; here material
        /// and sharedMaterial are the same object.
        /// </summary>
        public Material material { get => _materials.Length > 0 ? _materials[0] : null; set => _materials = new[] { value }; }
        public Material sharedMaterial { get => material; set => material = value; }
        public Material[] materials { get => _materials; set => _materials = value ?? new Material[0]; }
        public Material[] sharedMaterials { get => materials; set => materials = value; }
        public int sortingOrder { get; set; }
        /// <summary>
        /// A unit cube at the position, whatever is drawn; Unity's bounds enclose the mesh or
        /// sprite.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
        public void SetPropertyBlock(MaterialPropertyBlock b) { }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
    }
    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh mesh { get; set; } = new Mesh(); public Mesh sharedMesh { get => mesh; set => mesh = value; } }
    public class LineRenderer : Renderer
    {
        Vector3[] _points = new Vector3[2];
        public int positionCount { get => _points.Length; set => Array.Resize(ref _points, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int i, Vector3 p) { if (i >= 0 && i < _points.Length) _points[i] = p; }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    /// <summary>A root canvas spans the screen: its rect is the screen size, centred on the screen, so UI world positions are screen pixels.</summary>
    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas { get { Canvas c = this; foreach (var p in GetComponentsInParent<Canvas>(true)) c = p; return c; } }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public static void ForceUpdateCanvases() { }
        public static event Action willRenderCanvases;
        internal void FitScreen()
        {
            if (!(transform is RectTransform rt) || !isRootCanvas || renderMode == RenderMode.WorldSpace) return;
            rt.sizeDelta = new Vector2(Screen.width, Screen.height);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            rt.localScale = Vector3.one;
        }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }
    public class CanvasRenderer : Component
    {
        Color _color = Color.white;
        public void SetColor(Color c) => _color = c;
        public Color GetColor() => _color;
        public void SetAlpha(float a) { }
        public void SetMaterial(Material m, Texture t) { }
        public void SetMaterial(Material m, int index) { }
        public Material GetMaterial() => null;
        public Material GetMaterial(int index) => null;
        public bool hasMoved => false;
        public void SetTexture(Texture t) { }
        public void Clear() { }
        public int materialCount { get; set; }
    }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public float time { get; set; }
        public int priority { get; set; } = 128;
        float _endsAt; bool _playing, _paused;
        /// <summary>Playing from Play until the clip's length has passed (forever while looping), Stop or Pause.</summary>
        public bool isPlaying => _playing && !_paused && (loop || Time.realtimeSinceStartup < _endsAt) && clip != null;
        public void Play() { _playing = true; _paused = false; _endsAt = Time.realtimeSinceStartup + (clip != null ? clip.length : 0); }
        /// <summary>
        /// The delay is ignored and playback starts at once, unlike Unity.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void Stop() { _playing = false; }
        public void Pause() { _paused = true; }
        public void UnPause() { _paused = false; }
    }

    public class AnimationEvent
    {
        public string functionName, stringParameter;
        public float floatParameter, time;
        public int intParameter;
        public Object objectReferenceParameter;
        public AnimatorStateInfo animatorStateInfo;
        public AnimatorClipInfo animatorClipInfo;
    }
    public struct AnimatorClipInfo { public AnimationClip clip; public float weight; }
    public struct AnimatorStateInfo
    {
        internal int _hash; internal float _time, _length;
        public bool IsName(string n) => Animator.StringToHash(n) == _hash || n.EndsWith("." + _name);
        internal string _name;
        public int shortNameHash => _hash;
        public int fullPathHash => _hash;
        public float normalizedTime => _length > 0 ? _time / _length : 1f;
        public float length => _length;
        public bool loop => false;
        public float speed => 1f;
    }
    /// <summary>Keeps the state it was told to play, its parameters and triggers; a state lasts one second.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _params = new Dictionary<string, object>();
        string _state = ""; float _startedAt;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        public string CurrentState => _state;
        public static int StringToHash(string n) { unchecked { int h = 17; foreach (var c in n ?? "") h = h * 31 + c; return h; } }
        public void Play(string state) => Play(state, 0, 0f);
        public void Play(string state, int layer) => Play(state, layer, 0f);
        public void Play(string state, int layer, float t) { _state = state; _startedAt = Time.time - t; }
        public void Play(int hash, int layer = 0, float t = 0f) { _state = "#" + hash; _startedAt = Time.time; }
        /// <summary>
        /// The fade time is ignored: the state switches at once instead of blending over it as
        /// Unity does.
        /// </summary>
        public void CrossFade(string state, float d) => Play(state);
        public void CrossFade(string state, float d, int layer) => Play(state);
        public void SetFloat(string n, float v) => _params[n] = v;
        public void SetFloat(int id, float v) => _params["#" + id] = v;
        public float GetFloat(string n) => _params.TryGetValue(n, out var v) && v is float f ? f : 0f;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { _hash = StringToHash(_state), _name = _state, _time = (Time.time - _startedAt) * speed, _length = 1f };
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) => new AnimatorStateInfo();
        public void Update(float dt) { }
    }
    public class AnimationState { public string name; public float speed = 1, time, normalizedTime, length = 1, weight = 1; public bool enabled; public AnimationClip clip; }
    public class Animation : Behaviour, IEnumerable
    {
        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        string _playing; float _startedAt;
        public AnimationClip clip { get; set; }
        public bool isPlaying => _playing != null && Time.time - _startedAt < this[_playing].length;
        public AnimationState this[string n] { get { if (!_states.TryGetValue(n, out var s)) _states[n] = s = new AnimationState { name = n }; return s; } }
        public bool Play() => Play(clip != null ? clip.name : "default");
        /// <summary>
        /// Returns true even when there is no such clip, where Unity's Play returns false.
        /// </summary>
        public bool Play(string n) { _playing = n; _startedAt = Time.time; return true; }
        public void CrossFade(string n) => Play(n);
        public void CrossFade(string n, float f) => Play(n);
        public void Stop() { _playing = null; }
        public void Stop(string n) { if (_playing == n) _playing = null; }
        public void Sample() { }
        public IEnumerator GetEnumerator() => _states.Values.GetEnumerator();
    }

    // ---------- 2D physics ----------
    public class Rigidbody2D : Component
    {
        /// <summary>
        /// Nothing is simulated: velocity and gravity never move the body, while Unity's physics
        /// would.
        /// </summary>
        public Vector2 velocity { get; set; }
        public bool isKinematic { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool simulated { get; set; } = true;
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public float rotation { get; set; }
        public void Sleep() { }
    }
    /// <summary>A 2D shape in world space (boxes as axis-aligned rectangles, circles), scaled by the transform.</summary>
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>(true);
        internal Vector2 Center => transform.TransformPoint(offset);
        internal Vector2 Scale { get { var s = transform.lossyScale; return new Vector2(Math.Abs(s.x), Math.Abs(s.y)); } }
        internal abstract bool Overlaps(Collider2D other);
        public Bounds bounds => Box(this, out var c, out var h) ? new Bounds(c, h * 2) : new Bounds(Center, Vector3.zero);
        internal static bool Box(Collider2D c, out Vector2 center, out Vector2 half)
        {
            center = c.Center;
            if (c is BoxCollider2D b) { half = Vector2.Scale(b.size, c.Scale) / 2; return true; }
            if (c is CircleCollider2D ci) { float r = ci.radius * Math.Max(c.Scale.x, c.Scale.y); half = new Vector2(r, r); return true; }
            half = Vector2.zero; return false;
        }
        internal static bool Test(Collider2D a, Collider2D b)
        {
            if (a is CircleCollider2D ca && b is CircleCollider2D cb)
            {
                float ra = ca.radius * Math.Max(a.Scale.x, a.Scale.y), rb = cb.radius * Math.Max(b.Scale.x, b.Scale.y);
                return (a.Center - b.Center).sqrMagnitude <= (ra + rb) * (ra + rb);
            }
            if (a is CircleCollider2D || b is CircleCollider2D)
            {
                var circ = (CircleCollider2D)(a is CircleCollider2D ? a : b); var box = a is CircleCollider2D ? b : a;
                if (!Box(box, out var bc, out var bh)) return false;
                float r = circ.radius * Math.Max(circ.Scale.x, circ.Scale.y); var p = circ.Center;
                var q = new Vector2(Mathf.Clamp(p.x, bc.x - bh.x, bc.x + bh.x), Mathf.Clamp(p.y, bc.y - bh.y, bc.y + bh.y));
                return (p - q).sqrMagnitude <= r * r;
            }
            if (!Box(a, out var c1, out var h1) || !Box(b, out var c2, out var h2)) return false;
            return Math.Abs(c1.x - c2.x) <= h1.x + h2.x && Math.Abs(c1.y - c2.y) <= h1.y + h2.y;
        }
    }
    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        internal override bool Overlaps(Collider2D o) => Test(this, o);
    }
    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        internal override bool Overlaps(Collider2D o) => Test(this, o);
    }
    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public GameObject gameObject => collider?.gameObject;
        public Transform transform => collider?.transform;
    }

    // ---------- 3D physics (present in signatures only) ----------
    public class Collider : Component { public bool enabled { get; set; } = true; public bool isTrigger { get; set; } }
    public class Collision { public Collider collider; public GameObject gameObject => collider?.gameObject; public Transform transform => collider?.transform; }
    public struct LayerMask
    {
        int _mask;
        public int value { get => _mask; set => _mask = value; }
        public static implicit operator int(LayerMask m) => m._mask;
        public static implicit operator LayerMask(int i) => new LayerMask { _mask = i };
    }
}
