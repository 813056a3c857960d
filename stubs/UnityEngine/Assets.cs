// Stand-in for Unity's asset types: Texture, Sprite, Material, Shader, AudioClip, Font, TextAsset, Mesh; art stays blank.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's asset classes as plain data holders with nothing decoded or drawn: textures
    /// keep only their size, materials keep set properties in a dictionary, and sprites, meshes,
    /// clips and text keep what they are given.
    /// </summary>
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum TextureFormat { Alpha8 = 1, ARGB4444, RGB24, RGBA32, ARGB32, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34 }
    public enum RenderTextureFormat { ARGB32, Depth, ARGBHalf, Default = 7, RGB565 = 4, ARGB4444 = 5, R8 = 16 }

    public class Texture : Object
    {
        public virtual int width { get; set; } = 1;
        public virtual int height { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }
    public class Texture2D : Texture
    {
        public TextureFormat format { get; }
        public Texture2D(int w, int h) : this(w, h, TextureFormat.RGBA32, false) { }
        public Texture2D(int w, int h, TextureFormat f, bool mip) { width = w; height = h; format = f; }
        public Texture2D(int w, int h, TextureFormat f, bool mip, bool linear) : this(w, h, f, mip) { }
        public static Texture2D blackTexture => new Texture2D(4, 4);
        /// <summary>
        /// The pixels are discarded here, unlike Unity, which stores them in the texture.
        /// </summary>
        public void SetPixels32(Color32[] c) { }
        public void Apply() { }
        public void Apply(bool mip) { }
        public void Apply(bool mip, bool noLonger) { }
        public bool Resize(int w, int h) { width = w; height = h; return true; }
        /// <summary>Reads the size of a PNG or JPEG header; other data leaves the texture as it is and returns false.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 0x50) { Resize(BE(data, 16), BE(data, 20)); return true; }
            // The JPEG's size is not read, so the texture becomes 1x1, whereas Unity decodes the
            // image and takes its real size.
            if (data[0] == 0xFF && data[1] == 0xD8) { Resize(1, 1); return true; }
            return false;
        }
        static int BE(byte[] d, int o) => (d[o] << 24) | (d[o + 1] << 16) | (d[o + 2] << 8) | d[o + 3];
        /// <summary>A PNG of the texture's width and height; its pixels are blank (transparent), as all art is here.</summary>
        public byte[] EncodeToPNG()
        {
            var png = new System.IO.MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            var header = new byte[13];
            BE(header, 0, width); BE(header, 4, height);
            header[8] = 8; header[9] = 6;   // 8 bits a channel, RGBA
            Chunk(png, "IHDR", header);
            var rows = new System.IO.MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(rows, System.IO.Compression.CompressionLevel.Optimal, true))
                z.Write(new byte[height * (1 + 4 * width)]);   // each row: filter byte 0, then its pixels
            Chunk(png, "IDAT", rows.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void BE(byte[] d, int o, int v) { d[o] = (byte)(v >> 24); d[o + 1] = (byte)(v >> 16); d[o + 2] = (byte)(v >> 8); d[o + 3] = (byte)v; }
        static void Chunk(System.IO.Stream png, string type, byte[] data)
        {
            var body = new byte[4 + data.Length];
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, body, 0);
            data.CopyTo(body, 4);
            var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
            crc.Update(body);
            var word = new byte[4];
            BE(word, 0, data.Length); png.Write(word);
            png.Write(body);
            BE(word, 0, (int)crc.Value); png.Write(word);
        }
    }
    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is dropped, so depth reads 0; Unity's constructor stores it.
        /// </summary>
        public RenderTexture(int w, int h, int depth) { width = w; height = h; }
        public RenderTexture(int w, int h, int depth, RenderTextureFormat f) : this(w, h, depth) { }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTextureFormat format { get; set; }
        public bool Create() => true;
        public void Release() { }
        /// <summary>
        /// A new texture is made on each call, unlike Unity, which reuses pooled ones; the format
        /// overload also ignores its format.
        /// </summary>
        public static RenderTexture GetTemporary(int w, int h) => new RenderTexture(w, h, 0);
        public static RenderTexture GetTemporary(int w, int h, int d) => new RenderTexture(w, h, d);
        public static RenderTexture GetTemporary(int w, int h, int d, RenderTextureFormat f) => new RenderTexture(w, h, d);
        public static void ReleaseTemporary(RenderTexture t) { }
    }
    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;
        /// <summary>
        /// These are empty arrays here, whereas Unity gives the sprite's mesh geometry.
        /// </summary>
        public Vector2[] vertices => new Vector2[0];
        public ushort[] triangles => new ushort[0];
        public Vector2[] uv => new Vector2[0];
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) => Create(t, r, pivot, 100f);
        public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) => new Sprite { texture = t, rect = r, pivot = pivot, pixelsPerUnit = ppu, name = t?.name ?? "" };
        internal static Sprite Blank(string name) { var t = new Texture2D(1, 1) { name = name }; var s = Create(t, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f)); s.name = name; return s; }
    }
    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        /// <summary>
        /// A shader is returned for any name, unlike Unity, which returns null when no shader has
        /// that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        internal static string NameOf(int id) { lock (_ids) { foreach (var p in _ids) if (p.Value == id) return p.Key; } return "#" + id; }
        /// <summary>
        /// This is fixed at 2000, whereas Unity returns the shader's own queue.
        /// </summary>
        public int renderQueue => 2000;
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
        T Get<T>(string n, T d) => _props.TryGetValue(n, out var v) && v is T t ? t : d;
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
        public void SetTexture(string n, Texture t) => _props[n] = t;
        public void SetTexture(int id, Texture t) => SetTexture(Shader.NameOf(id), t);
        public Texture GetTexture(string n) => Get<Texture>(n, null);
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public Bounds bounds { get; set; }
        /// <summary>
        /// The uv and colors arrays are kept here, unlike Unity's Clear, which removes all vertex
        /// data.
        /// </summary>
        public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; }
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
    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
        /// <summary>
        /// This is fixed at 44100, whereas Unity gives the clip's real sample count; Create below
        /// ignores length, channels and frequency.
        /// </summary>
        public int samples => 44100;
        public static AudioClip Create(string name, int len, int ch, int freq, bool stream) => new AudioClip { name = name };
    }
    public class Font : Object
    {
        public Material material { get; set; }
    }
    public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips { get; set; } = new AnimationClip[0]; }
    /// <summary>
    /// AddEvent does nothing here, so events stays empty, unlike Unity, which adds the event to the
    /// clip.
    /// </summary>
    public class AnimationClip : Object { public float length { get; set; } = 1f; public AnimationEvent[] events { get; set; } = new AnimationEvent[0]; public bool legacy { get; set; } public void AddEvent(AnimationEvent e) { } }
}
