// Stand-in for smaller engine types: MaterialPropertyBlock, ShaderVariantCollection, AnimationCurve, Graphics, StateMachineBehaviour, ControllerColliderHit, and namespaces the scripts import.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        readonly Material _values = new Material((Shader)null);
        public void SetColor(string n, Color c) => _values.SetColor(n, c);
        public void SetFloat(string n, float v) => _values.SetFloat(n, v);
        public void SetTexture(string n, Texture t) => _values.SetTexture(n, t);
        public Color GetColor(string n) => _values.GetColor(n);
        public float GetFloat(string n) => _values.GetFloat(n);
        /// <summary>
        /// The body is empty, so values that were set stay in place. Unity's Clear removes every
        /// property from the block.
        /// </summary>
        public void Clear() { }
    }
    public class ShaderVariantCollection : Object
    {
        public void WarmUp() { }
    }
    [Serializable] public struct Keyframe { public float time, value, inTangent, outTangent; public Keyframe(float t, float v) { time = t; value = v; inTangent = outTangent = 0; } }
    /// <summary>A curve through its keys, linear between them.</summary>
    [Serializable] public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] k) { keys = k; }
        public int length => keys.Length;
        public static AnimationCurve Linear(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
        /// <summary>
        /// Tangents on each key are ignored here. Unity evaluates a Hermite curve using inTangent
        /// and outTangent, so results between keys differ unless those tangents happen to give a
        /// straight line.
        /// </summary>
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
                if (t <= keys[i].time) return Mathf.Lerp(keys[i - 1].value, keys[i].value, Mathf.InverseLerp(keys[i - 1].time, keys[i].time, t));
            return keys[keys.Length - 1].value;
        }
    }
    public static class Graphics
    {
        /// <summary>
        /// All Blit overloads do nothing in this stub, and dst keeps its contents. Unity copies src
        /// into dst, through the material's shader when one is given.
        /// </summary>
        public static void Blit(Texture src, RenderTexture dst) { }
        public static void Blit(Texture src, RenderTexture dst, Material m) { }
        public static void Blit(Texture src, RenderTexture dst, Material m, int pass) { }
    }
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator a, AnimatorStateInfo s, int layer) { }
        public virtual void OnStateExit(Animator a, AnimatorStateInfo s, int layer) { }
    }
    public class ControllerColliderHit { public Collider collider; public GameObject gameObject => collider?.gameObject; public Vector3 point, normal, moveDirection; public float moveLength; }
}
namespace UnityEngine.Rendering { public enum CameraEvent { BeforeImageEffects = 18, AfterEverything = 20 } }
namespace UnityEngine.Serialization { [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } } }
namespace UnityEngine.Sprites
{
    // Scripts import this namespace (FineImage) but call none of its members; the class keeps the import resolving.
    public static class DataUtility { }
}
namespace UnityEngine
{
    public static class ColorUtility
    {
        /// <summary>"#RGB", "#RRGGBB", "#RRGGBBAA" or a few colour names.</summary>
        public static bool TryParseHtmlString(string s, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(s)) return false;
            switch (s.ToLowerInvariant()) { case "red": color = Color.red; return true; case "white": color = Color.white; return true; case "black": color = Color.black; return true; case "green": color = Color.green; return true; case "blue": color = Color.blue; return true; case "yellow": color = Color.yellow; return true; }
            if (s[0] != '#') return false;
            var h = s.Substring(1);
            if (h.Length == 3 || h.Length == 4) h = string.Concat(h.Select(c => new string(c, 2)));
            if ((h.Length != 6 && h.Length != 8) || !uint.TryParse(h, System.Globalization.NumberStyles.HexNumber, null, out var v)) return false;
            if (h.Length == 6) v = (v << 8) | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 screen) => RectangleContainsScreenPoint(rt, screen, null);
        public static bool RectangleContainsScreenPoint(RectTransform rt, Vector2 screen, Camera cam)
        {
            var local = rt.InverseTransformPoint(screen);
            return rt.rect.Contains(new Vector2(local.x, local.y));
        }
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rt, Vector2 screen, Camera cam, out Vector2 local)
        {
            var p = rt.InverseTransformPoint(screen);
            local = new Vector2(p.x, p.y);
            return true;
        }
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 world) => cam == null ? (Vector2)world : (Vector2)cam.WorldToScreenPoint(world);
    }
    public class GUISkin : Object { public GUIStyle box = new GUIStyle(), label = new GUIStyle(), button = new GUIStyle(); }
    /// <summary>
    /// The copy constructor ignores its argument and yields default settings. Unity's
    /// GUIStyle(GUIStyle) copies every setting of the other style.
    /// </summary>
    public class GUIStyle { public int fontSize; public TextAnchor alignment; public GUIStyleState normal = new GUIStyleState(); public bool wordWrap; public GUIStyle() { } public GUIStyle(GUIStyle o) { } }
    public class GUIStyleState { public Color textColor; public Texture2D background; }
    public static class GUI
    {
        public static int depth { get; set; }
        public static Color color { get; set; } = Color.white;
        public static GUISkin skin { get; set; } = new GUISkin();
        public static void Box(Rect r, string text) { }
        public static void Box(Rect r, string text, GUIStyle s) { }
        public static void Label(Rect r, string text) { }
        public static void Label(Rect r, string text, GUIStyle s) { }
        public static bool Button(Rect r, string text) => false;
    }
}
