// Stand-in for Resources, AssetBundle, WWW, AsyncOperation and SceneManagement: assets come from the content folders copied beside the build (Resources/, StreamingAssets/); a bundle is a folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool _done = true;
        public bool isDone => _done;
        public float progress => _done ? 1f : 0f;
        public int priority { get; set; }
        /// <summary>
        /// A handler added after the operation is done never runs here, whereas Unity calls a late
        /// handler at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal void Complete() { _done = true; completed?.Invoke(this); }
    }
    public class ResourceRequest : AsyncOperation { internal Object _asset; public Object asset => _asset; }

    public static class Resources
    {
        static string Root => Path.Combine(Application.dataPath, "Resources");
        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            var o = Views.AssetFile(Path.Combine(Root, path), type);
            if (o == null && File.Exists(Path.Combine(Root, path) + ".asset")) o = Views.Placeholder(Path.GetFileName(path), type);
            if (o == null && type != typeof(Object) && !typeof(ScriptableObject).IsAssignableFrom(type) && (Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))))
                o = Views.Placeholder(Path.GetFileName(path), type);
            return o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : o;
        }
        /// <summary>
        /// Loads synchronously, so the request is already done with its asset set, whereas Unity
        /// completes it over later frames.
        /// </summary>
        public static ResourceRequest LoadAsync(string path) => new ResourceRequest { _asset = Load(path) };
        public static ResourceRequest LoadAsync(string path, Type t) => new ResourceRequest { _asset = Load(path, t) };
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => new ResourceRequest { _asset = Load(path, typeof(T)) };
        /// <summary>
        /// Always an empty array in this stub, whereas Unity loads every asset of the type under
        /// the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static T GetBuiltinResource<T>(string path) where T : Object => (T)Views.Placeholder(Path.GetFileNameWithoutExtension(path), typeof(T));
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>();
    }

    /// <summary>A bundle is a folder; its assets are views (.prefab), texts, or blank placeholders.</summary>
    public class AssetBundle : Object
    {
        string _folder;
        static readonly List<AssetBundle> _loaded = new List<AssetBundle>();
        public static AssetBundle LoadFromFile(string path)
        {
            path = path.Replace("file://", "");
            if (_loaded.Any(b => b && b._folder == path)) { Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            if (!Directory.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            var b = new AssetBundle { _folder = path, name = Path.GetFileName(path) };
            _loaded.Add(b);
            return b;
        }
        /// <summary>
        /// The crc is ignored, whereas Unity checks it against the bundle and fails the load on a
        /// mismatch.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc) => LoadFromFile(path);
        /// <summary>
        /// crc and offset are both ignored, whereas Unity reads the bundle starting at the byte
        /// offset.
        /// </summary>
        public static AssetBundle LoadFromFile(string path, uint crc, ulong offset) => LoadFromFile(path);
        public static AssetBundle[] GetAllLoadedAssetBundles() => _loaded.Where(b => b).ToArray();
        public static void UnloadAllAssetBundles(bool all) { foreach (var b in _loaded.ToArray()) b.Unload(all); }

        string Locate(string asset)
        {
            var direct = Path.Combine(_folder, asset);
            var noExt = Path.Combine(Path.GetDirectoryName(direct), Path.GetFileNameWithoutExtension(direct));
            if (File.Exists(direct) || File.Exists(noExt + ".prefab")) return noExt;
            var want = Path.GetFileNameWithoutExtension(asset);
            var f = Directory.EnumerateFiles(_folder, "*", SearchOption.AllDirectories)
                .FirstOrDefault(x => string.Equals(Path.GetFileNameWithoutExtension(x), want, StringComparison.OrdinalIgnoreCase));
            return f != null ? Path.Combine(Path.GetDirectoryName(f), Path.GetFileNameWithoutExtension(f)) : noExt;
        }
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (_destroyed) return null;
            var o = Views.AssetFile(Locate(name), type) ?? Views.Placeholder(Path.GetFileNameWithoutExtension(name), type);
            return o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : o;
        }
        public T[] LoadAllAssets<T>() where T : Object => GetAllAssetNames().Select(n => LoadAsset<T>(n)).Where(o => o != null).ToArray();
        public string[] GetAllAssetNames() => Directory.Exists(_folder) ? Directory.EnumerateFiles(_folder, "*", SearchOption.AllDirectories).Select(f => Path.GetRelativePath(_folder, f).Replace('\\', '/').ToLowerInvariant()).ToArray() : new string[0];
        public bool Contains(string name) => File.Exists(Locate(name) + ".prefab") || GetAllAssetNames().Any(n => Path.GetFileNameWithoutExtension(n) == Path.GetFileNameWithoutExtension(name).ToLowerInvariant());
        /// <summary>
        /// The flag is ignored, whereas Unity, when it is true, also destroys every object loaded
        /// from the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { _loaded.Remove(this); _destroyed = true; }
    }
    public struct Hash128
    {
        readonly uint _a, _b, _c, _d;
        public Hash128(uint a, uint b, uint c, uint d) { _a = a; _b = b; _c = c; _d = d; }
        public bool isValid => (_a | _b | _c | _d) != 0;
        /// <summary>32 hex digits; shorter text is padded with zeros.</summary>
        public static Hash128 Parse(string s)
        {
            s = (s ?? "").Trim().PadRight(32, '0');
            uint P(int i) => uint.TryParse(s.Substring(i * 8, 8), System.Globalization.NumberStyles.HexNumber, null, out var v) ? v : 0;
            return new Hash128(P(0), P(1), P(2), P(3));
        }
        public override string ToString() => $"{_a:x8}{_b:x8}{_c:x8}{_d:x8}";
        public static bool operator ==(Hash128 x, Hash128 y) => x._a == y._a && x._b == y._b && x._c == y._c && x._d == y._d;
        public static bool operator !=(Hash128 x, Hash128 y) => !(x == y);
        public override bool Equals(object o) => o is Hash128 h && h == this;
        public override int GetHashCode() => (int)(_a ^ _b ^ _c ^ _d);
    }

    /// <summary>Reads file:// URLs and plain paths at once; fetches http(s) URLs in the background (done when loaded).</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        Task _task;
        byte[] _bytes = new byte[0];
        string _error;
        public string url { get; }
        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url != null && (url.StartsWith("http://") || url.StartsWith("https://")))
            {
                _task = Task.Run(async () =>
                {
                    try
                    {
                        var req = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                        if (postData != null) req.Content = new ByteArrayContent(postData);
                        if (headers != null) foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        var resp = await Http.SendAsync(req);
                        _bytes = await resp.Content.ReadAsByteArrayAsync();
                        if (!resp.IsSuccessStatusCode) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                    catch (Exception e) { _error = e.Message; }
                });
            }
            else
            {
                var path = url == null ? "" : url.StartsWith("file://") ? url.Substring(7) : url;
                try { _bytes = File.ReadAllBytes(path); }
                catch (Exception e) { _error = "Couldn't open file " + path + ": " + e.Message; }
            }
        }
        public bool isDone => _task == null || _task.IsCompleted;
        public override bool keepWaiting => !isDone;
        /// <summary>
        /// Jumps from 0 to 1, whereas Unity reports the download's progress in between.
        /// </summary>
        public float progress => isDone ? 1f : 0f;
        public string error => isDone ? _error : null;
        public byte[] bytes => isDone ? _bytes : new byte[0];
        public string text => System.Text.Encoding.UTF8.GetString(bytes);
        public Texture2D texture { get { var t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
        /// <summary>
        /// The url is taken as a folder path, whereas Unity builds the bundle from the downloaded
        /// bytes.
        /// </summary>
        public AssetBundle assetBundle => AssetBundle.LoadFromFile(url);
        /// <summary>
        /// No cache is kept and version is ignored, so every call reads or downloads again, unlike
        /// Unity.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url);
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) => new WWW(url);
        public void Dispose() { }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        /// <summary>
        /// Returns every root, including DontDestroyOnLoad objects, whereas Unity returns only this
        /// scene's roots.
        /// </summary>
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(Engine.Roots()); }
    }
    /// <summary>Scenes are not written: loading one keeps the DontDestroyOnLoad objects and drops the rest at the end of the frame.</summary>
    public static class SceneManager
    {
        static Scene _active = new Scene { name = "Boot" };
        static readonly List<(Scene scene, AsyncOperation op)> _pending = new List<(Scene, AsyncOperation)>();
        public static Scene GetActiveScene() => _active;
        public static AsyncOperation LoadSceneAsync(string name)
        {
            var op = new AsyncOperation { _done = false };
            _pending.Add((new Scene { name = name }, op));
            return op;
        }
        internal static void EndOfFrame()
        {
            foreach (var p in _pending.ToArray())
            {
                _pending.Remove(p);
                foreach (var r in Engine.Roots()) if (!r._dontDestroy) Engine.DestroyNow(r);
                _active = p.scene;
                Engine.Broadcast("OnLevelWasLoaded", p.scene.buildIndex);
                p.op.Complete();
            }
        }
        internal static void ResetState() { _pending.Clear(); _active = new Scene { name = "Boot" }; }
    }
}
