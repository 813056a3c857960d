// Stand-in for Unity's asset types: Texture, Sprite, Material, Shader, AudioClip, Font, TextAsset, Mesh; art stays blank.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, RGB565 = 4, ARGB4444 = 5, R8 = 16 }
    public enum RenderTextureReadWrite { Default, Linear, sRGB }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; }
    }
    public class Texture2D : Texture
    {
        Color[] _pixels;
        public TextureFormat format { get; }
        public Texture2D(int w, int h) : this(w, h, TextureFormat.RGBA32, false) { }
        public Texture2D(int w, int h, TextureFormat f, bool mip) { width = w; height = h; format = f; _pixels = new Color[Math.Max(1, w * h)]; }
        public Texture2D(int w, int h, TextureFormat f, bool mip, bool linear) : this(w, h, f, mip) { }
        public static Texture2D whiteTexture => new Texture2D(4, 4);
        public static Texture2D blackTexture => new Texture2D(4, 4);
        public Color GetPixel(int x, int y) => _pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
        public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = c; }
        public Color[] GetPixels() => (Color[])_pixels.Clone();
        public void SetPixels(Color[] c) { _pixels = (Color[])c.Clone(); }
        public Color32[] GetPixels32() => Array.ConvertAll(_pixels, c => (Color32)c);
        public void SetPixels32(Color32[] c) { _pixels = Array.ConvertAll(c, x => (Color)x); }
        public void Apply() { }
        public void Apply(bool mip) { }
        public void Apply(bool mip, bool noLonger) { }
        public bool Resize(int w, int h) { width = w; height = h; _pixels = new Color[Math.Max(1, w * h)]; return true; }
        public void ReadPixels(Rect r, int x, int y) { }
        public void ReadPixels(Rect r, int x, int y, bool mip) { }
        /// <summary>Reads the size of a PNG or JPEG header; other data leaves the texture as it is and returns false.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 0x50) { Resize(BE(data, 16), BE(data, 20)); return true; }
            if (data[0] == 0xFF && data[1] == 0xD8) { Resize(1, 1); return true; }
            return false;
        }
        static int BE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
        public byte[] EncodeToPNG() => new byte[0];
        public byte[] EncodeToJPG() => new byte[0];
    }
    public class RenderTexture : Texture
    {
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public RenderTexture(int w, int h, int depth, RenderTextureFormat f) : this(w, h, depth) { }
        public RenderTexture(int w, int h, int depth, RenderTextureFormat f, RenderTextureReadWrite rw) : this(w, h, depth) { }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public bool useMipMap { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTextureFormat format { get; set; }
        public bool Create() => true;
        public void Release() { }
        public bool IsCreated() => true;
        public void DiscardContents() { }
        public static RenderTexture GetTemporary(int w, int h) => new RenderTexture(w, h, 0);
        public static RenderTexture GetTemporary(int w, int h, int d) => new RenderTexture(w, h, d);
        public static RenderTexture GetTemporary(int w, int h, int d, RenderTextureFormat f) => new RenderTexture(w, h, d);
        public static void ReleaseTemporary(RenderTexture t) { }
    }
    public enum SpriteMeshType { FullRect, Tight }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        public Vector2[] vertices => new Vector2[0];
        public ushort[] triangles => new ushort[0];
        public Vector2[] uv => new Vector2[0];
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => Create(t, r, pivot, 100f);
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) => new Sprite { texture = t, rect = r, pivot = pivot, pixelsPerUnit = ppu, name = t?.name ?? "" };
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu, uint extrude, SpriteMeshType m, Vector4 border) => new Sprite { texture = t, rect = r, pivot = pivot, pixelsPerUnit = ppu, border = border };
        internal static Sprite Blank(string name) { var t = new Texture2D(1, 1) { name = name }; var s = Create(t, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
    }
    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { lock (_ids) { if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1; return id; } }
        internal static string NameOf(int id) { lock (_ids) { foreach (var p in _ids) if (p.Value == id) return p.Key; } return "#" + id; }
        public bool isSupported => true;
        public int renderQueue => 2000;
        public int maximumLOD { get; set; }
        public static int globalMaximumLOD { get; set; }
        public static void WarmupAllShaders() { }
        public static void SetGlobalFloat(string n, float v) { }
        public static void SetGlobalColor(string n, Color v) { }
        public static void SetGlobalTexture(string n, Texture v) { }
    }
    /// <summary>Keeps its properties; nothing is drawn.</summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> _props = new Dictionary<string, object>();
        readonly HashSet<string> _keywords = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public Material(Shader s) { shader = s; name = s?.name ?? ""; }
        public Material(Material m) { shader = m.shader; name = m.name; foreach (var p in m._props) _props[p.Key] = p.Value; _keywords.UnionWith(m._keywords); }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public string[] shaderKeywords { get => new List<string>(_keywords).ToArray(); set { _keywords.Clear(); _keywords.UnionWith(value); } }
        T Get<T>(string n, T d) => _props.TryGetValue(n, out var v) && v is T t ? t : d;
        public bool HasProperty(string n) => true;
        public bool HasProperty(int id) => true;
        public void SetColor(string n, Color c) => _props[n] = c;
        public void SetColor(int id, Color c) => SetColor(Shader.NameOf(id), c);
        public Color GetColor(string n) => Get(n, Color.white);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetFloat(string n, float v) => _props[n] = v;
        public void SetFloat(int id, float v) => SetFloat(Shader.NameOf(id), v);
        public float GetFloat(string n) => Get(n, 0f);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetInt(string n, int v) => _props[n] = (float)v;
        public void SetInt(int id, int v) => SetInt(Shader.NameOf(id), v);
        public int GetInt(string n) => (int)Get(n, 0f);
        public void SetVector(string n, Vector4 v) => _props[n] = v;
        public void SetVector(int id, Vector4 v) => SetVector(Shader.NameOf(id), v);
        public Vector4 GetVector(string n) => Get(n, Vector4.zero);
        public void SetTexture(string n, Texture t) => _props[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.NameOf(id), t);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
        public void SetTextureOffset(string n, Vector2 o) => _props[n + "_ST_o"] = o;
        public void SetTextureScale(string n, Vector2 s) => _props[n + "_ST_s"] = s;
        public void SetMatrix(string n, Matrix4x4 m) => _props[n] = m;
        public void EnableKeyword(string k) => _keywords.Add(k);
        public void DisableKeyword(string k) => _keywords.Remove(k);
        public bool IsKeywordEnabled(string k) => _keywords.Contains(k);
        public void CopyPropertiesFromMaterial(Material m) { foreach (var p in m._props) _props[p.Key] = p.Value; }
        public bool SetPass(int pass) => true;
    }
    public struct Matrix4x4
    {
        public static Matrix4x4 identity => new Matrix4x4();
        public static Matrix4x4 TRS(Vector3 p, Quaternion q, Vector3 s) => new Matrix4x4();
        public Vector3 MultiplyPoint(Vector3 p) => p;
        public Vector3 MultiplyPoint3x4(Vector3 p) => p;
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Color32[] colors32 { get; set; } = new Color32[0];
        public Bounds bounds { get; set; }
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes, string name) { _bytes = bytes; this.name = name; }
        public string text => System.Text.Encoding.UTF8.GetString(_bytes);
        public byte[] bytes => _bytes;
        public override string ToString() => text;
    }
    public enum AudioType { UNKNOWN, ACC, AIFF, IT = 10, MOD = 12, MPEG, OGGVORBIS, S3M = 17, WAV = 20, XM, XMA, VAG }
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        public int samples => 44100;
        public int channels => 2;
        public int frequency => 44100;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public static AudioClip Create(string name, int len, int ch, int freq, bool stream) => new AudioClip { name = name };
    }
    public class Font : Object
    {
        public Material material { get; set; }
        public static Font CreateDynamicFontFromOSFont(string n, int size) => new Font { name = n };
        public bool HasCharacter(char c) => true;
        public void RequestCharactersInTexture(string s) { }
        public void RequestCharactersInTexture(string s, int size) { }
        public void RequestCharactersInTexture(string s, int size, FontStyle st) { }
        public bool GetCharacterInfo(char c, out CharacterInfo info) { info = new CharacterInfo { advance = 10 }; return true; }
        public bool GetCharacterInfo(char c, out CharacterInfo info, int size) { info = new CharacterInfo { advance = size / 2 }; return true; }
        public bool GetCharacterInfo(char c, out CharacterInfo info, int size, FontStyle st) => GetCharacterInfo(c, out info, size);
        public static event Action<Font> textureRebuilt;
    }
    public struct CharacterInfo { public int advance, glyphWidth, glyphHeight, minX, maxX, minY, maxY, size; public int index; public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight; }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public class PhysicMaterial : Object { }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    public class AnimationClip : Object { public float length { get; set; } = 1f; public AnimationEvent[] events { get; set; } = new AnimationEvent[0]; public bool legacy { get; set; } public void AddEvent(AnimationEvent e) { } }
}
