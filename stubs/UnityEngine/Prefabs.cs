// Stand-in for Unity's prefab data: reads the project's views (JSON .prefab files) into prefab assets, and clones objects for Instantiate, pointing references inside the original at their clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Views
    {
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        internal static Type FindType(string name)
        {
            if (_types.TryGetValue(name, out var t)) return t;
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            t = asms.Select(a => a.GetType(name)).FirstOrDefault(x => x != null);
            if (t == null)
            {
                var cands = asms.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .Where(x => x.Name == name && typeof(Component).IsAssignableFrom(x)).ToList();
                if (cands.Count == 1) t = cands[0];
            }
            if (t == null) throw new InvalidDataException("view: unknown component type " + name);
            return _types[name] = t;
        }

        /// <summary>Reads a view file into a prefab asset (not in the scene, no messages).</summary>
        internal static GameObject Load(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true });
            var pending = new List<(Component c, JsonElement fields)>();
            var root = Build(doc.RootElement, null, pending);
            foreach (var (c, fields) in pending)
                foreach (var f in fields.EnumerateObject()) SetMember(c, f.Name, f.Value, root);
            return root;
        }

        static GameObject Build(JsonElement e, GameObject parent, List<(Component, JsonElement)> pending)
        {
            var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : "GameObject", false);
            if (e.TryGetProperty("active", out var a)) go._activeSelf = a.GetBoolean();
            if (e.TryGetProperty("tag", out var tg)) go.tag = tg.GetString();
            if (e.TryGetProperty("layer", out var ly)) go.layer = ly.GetInt32();
            if (e.TryGetProperty("components", out var comps))
                foreach (var ce in comps.EnumerateArray())
                {
                    var type = FindType(ce.GetProperty("type").GetString());
                    var c = typeof(Transform).IsAssignableFrom(type) ? go.AddComponent(type) : go.GetComponents(type).FirstOrDefault(x => x.GetType() == type && typeof(Transform) != type && RequiredOnly(go, x)) ?? go.AddComponent(type);
                    if (ce.TryGetProperty("enabled", out var en) && c is Behaviour b) b._enabled = en.GetBoolean();
                    if (ce.TryGetProperty("fields", out var fields)) pending.Add((c, fields));
                }
            if (parent != null) { go.transform._parent = parent.transform; parent.transform._children.Add(go.transform); }
            var tr = go.transform;
            if (e.TryGetProperty("position", out var p)) tr.localPosition = (Vector3)ToValue(p, typeof(Vector3), null);
            if (e.TryGetProperty("rotation", out var r)) tr.localRotation = r.ValueKind == JsonValueKind.Number ? Quaternion.Euler(0, 0, r.GetSingle()) : Quaternion.Euler((Vector3)ToValue(r, typeof(Vector3), null));
            if (e.TryGetProperty("scale", out var s)) tr.localScale = (Vector3)ToValue(s, typeof(Vector3), null);
            if (e.TryGetProperty("size", out var sz) && tr is RectTransform rt) rt.sizeDelta = (Vector2)ToValue(sz, typeof(Vector2), null);
            if (e.TryGetProperty("children", out var ch))
                foreach (var ce in ch.EnumerateArray()) Build(ce, go, pending);
            return go;
        }
        // A component already added by [RequireComponent] is taken instead of adding a second one.
        static bool RequiredOnly(GameObject go, Component c) => true;

        static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void SetMember(object target, string name, JsonElement value, GameObject root)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, ToValue(value, f.FieldType, root)); return; }
                var p = t.GetProperty(name, All | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite) { p.SetValue(target, ToValue(value, p.PropertyType, root)); return; }
            }
            throw new InvalidDataException("view: " + target.GetType().FullName + " has no member " + name);
        }

        static float[] Floats(JsonElement e) => e.EnumerateArray().Select(x => x.GetSingle()).ToArray();

        internal static object ToValue(JsonElement e, Type t, GameObject root)
        {
            if (e.ValueKind == JsonValueKind.Null) return null;
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt32());
            if (t.IsPrimitive || t == typeof(decimal)) return Convert.ChangeType(e.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
            if (t == typeof(Vector2)) { var f = Floats(e); return new Vector2(f[0], f[1]); }
            if (t == typeof(Vector3)) { var f = Floats(e); return new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0); }
            if (t == typeof(Vector4)) { var f = Floats(e); return new Vector4(f[0], f[1], f[2], f[3]); }
            if (t == typeof(Quaternion)) { var f = Floats(e); return f.Length == 4 ? new Quaternion(f[0], f[1], f[2], f[3]) : Quaternion.Euler(f[0], f[1], f[2]); }
            if (t == typeof(Color)) { var f = Floats(e); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1); }
            if (t == typeof(Color32)) { var f = Floats(e); return new Color32((byte)f[0], (byte)f[1], (byte)f[2], (byte)(f.Length > 3 ? f[3] : 255)); }
            if (t == typeof(Rect)) { var f = Floats(e); return new Rect(f[0], f[1], f[2], f[3]); }
            if (t == typeof(LayerMask)) return (LayerMask)e.GetInt32();
            if (typeof(Object).IsAssignableFrom(t) || (t.IsInterface && e.ValueKind == JsonValueKind.String)) return Reference(e.GetString(), t, root);
            if (t.IsArray)
            {
                var et = t.GetElementType(); var items = e.EnumerateArray().Select(x => ToValue(x, et, root)).ToArray();
                var arr = Array.CreateInstance(et, items.Length); for (int i = 0; i < items.Length; i++) arr.SetValue(items[i], i); return arr;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t); var et = t.GetGenericArguments()[0];
                foreach (var x in e.EnumerateArray()) list.Add(ToValue(x, et, root)); return list;
            }
            if (e.ValueKind == JsonValueKind.Object)
            {
                var o = Activator.CreateInstance(t, true);
                foreach (var p in e.EnumerateObject()) SetMember(o, p.Name, p.Value, root);
                return o;
            }
            throw new InvalidDataException("view: cannot read " + e + " as " + t.Name);
        }

        static object Reference(string s, Type t, GameObject root)
        {
            if (s == null) return null;
            if (s.StartsWith("#"))
            {
                var path = s.Substring(1).Trim('/');
                var tr = path.Length == 0 ? root.transform : root.transform.Find(path);
                if (tr == null) throw new InvalidDataException("view: no object " + s + " in " + root.name);
                return Pick(tr.gameObject, t);
            }
            if (s.StartsWith("@")) return Pick(LoadAsset(s.Substring(1), t), t);
            throw new InvalidDataException("view: a reference starts with # or @: " + s);
        }

        static object Pick(object o, Type t)
        {
            if (o is GameObject go && t != typeof(GameObject) && !t.IsAssignableFrom(typeof(GameObject)))
                return t == typeof(Transform) || t == typeof(RectTransform) ? go.transform : (object)go.GetComponent(t);
            return o;
        }

        /// <summary>An asset by its path under StreamingAssets (or Resources): a view, a text, or a blank placeholder named after it.</summary>
        internal static Object LoadAsset(string path, Type t)
        {
            foreach (var dir in new[] { Application.streamingAssetsPath, Path.Combine(Application.dataPath, "Resources") })
            {
                var o = AssetFile(Path.Combine(dir, path), t);
                if (o != null) return o;
            }
            return Placeholder(Path.GetFileNameWithoutExtension(path), t);
        }

        static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        static readonly string[] TextExts = { ".txt", ".csv", ".manifest", ".json", ".bytes", ".xml", ".ini" };

        /// <summary>The asset stored at a path without extension: "path.prefab" for objects, a text file for text assets.</summary>
        internal static Object AssetFile(string pathNoExt, Type t)
        {
            bool wantsText = t == typeof(TextAsset);
            bool wantsObject = t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) || t == typeof(Object) || t == typeof(object);
            if (wantsObject && File.Exists(pathNoExt + ".prefab")) return Cached(pathNoExt + ".prefab", () => Load(pathNoExt + ".prefab"));
            if (wantsText || t == typeof(Object) || t == typeof(object))
            {
                var candidates = File.Exists(pathNoExt) && Path.HasExtension(pathNoExt) ? new[] { pathNoExt } : TextExts.Select(x => pathNoExt + x);
                foreach (var f in candidates)
                    if (File.Exists(f)) return Cached(f, () => new TextAsset(File.ReadAllBytes(f), Path.GetFileNameWithoutExtension(f)));
            }
            return null;
        }
        static Object Cached(string file, Func<Object> load)
        {
            file = Path.GetFullPath(file);
            if (!_cache.TryGetValue(file, out var o) || !o) _cache[file] = o = load();
            return o;
        }

        internal static Object Placeholder(string name, Type t)
        {
            if (t == typeof(Sprite)) return Sprite.Blank(name);
            if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(1, 1) { name = name };
            if (t == typeof(AudioClip)) return new AudioClip { name = name };
            if (t == typeof(Font)) return new Font { name = name };
            if (t == typeof(Material)) return new Material(Shader.Find(name)) { name = name };
            if (t == typeof(Shader)) return Shader.Find(name);
            if (t == typeof(AnimationClip)) return new AnimationClip { name = name };
            if (t == typeof(RuntimeAnimatorController)) return new RuntimeAnimatorController { name = name };
            if (typeof(ScriptableObject).IsAssignableFrom(t) || typeof(Component).IsAssignableFrom(t) || t == typeof(GameObject) || t == typeof(TextAsset)) return null;
            if (typeof(Object).IsAssignableFrom(t) && !t.IsAbstract) { var o = (Object)Activator.CreateInstance(t, true); o.name = name; return o; }
            return null;
        }
    }

    internal static class Cloner
    {
        static readonly BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static GameObject CloneGameObject(GameObject original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clone = CloneTree(original, map);
            clone.name = original.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src && !(src is Transform && src.GetType() == typeof(Transform)))
                    CopyFields(src, pair.Value, map);
            var t = clone.transform;
            if (parent != null)
            {
                t._parent = parent; parent._children.Add(t);
                if (worldPositionStays && original._inScene) { t.position = original.transform.position; t.rotation = original.transform.rotation; }
            }
            else
            {
                Engine.Register(clone);
                if (original._inScene) { t.localPosition = original.transform.position; t.localRotation = original.transform.rotation; }
            }
            if (clone.activeInHierarchy) Activate(clone);
            return clone;
        }

        static void Activate(GameObject go)
        {
            if (!go._activeSelf) return;
            foreach (var mb in go._components.OfType<MonoBehaviour>().ToArray())
            {
                if (mb._destroyed || !go.activeInHierarchy) continue;
                mb._awoken = true;
                Engine.SendMessageTo(mb, "Awake");
                if (mb._enabled && !mb._destroyed && go.activeInHierarchy) Engine.SendMessageTo(mb, "OnEnable");
            }
            foreach (var ch in go.transform._children.ToArray()) Activate(ch._gameObject);
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true, false) { tag = src.tag, layer = src.layer };
            go._activeSelf = src._activeSelf;
            map[src] = go;
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            var st = src.transform; var tt = go.transform;
            tt.localPosition = st.localPosition; tt.localRotation = st.localRotation; tt.localScale = st.localScale;
            map[st] = tt;
            foreach (var c in src._components)
            {
                if (c is Transform || c._destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc._gameObject = go;
                if (c is Behaviour b) ((Behaviour)nc)._enabled = b._enabled;
                go._components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in st._children)
            {
                if (ch._destroyed) continue;
                var cc = CloneTree(ch._gameObject, map);
                cc.transform._parent = tt; tt._children.Add(cc.transform);
            }
            return go;
        }

        static bool IsBase(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && !IsBase(t); t = t.BaseType)
            {
                bool engine = t.Assembly == EngineAssembly || t.Namespace?.StartsWith("UnityEngine") == true && t.Assembly.GetName().Name == "Stubs";
                foreach (var f in t.GetFields(All))
                {
                    if (f.IsNotSerialized || f.IsInitOnly && !engine) continue;
                    if (!engine && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, engine));
                }
            }
        }

        static bool Serializable(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsGenericType && t.GetGenericTypeDefinition() != typeof(List<>)) return false;
            return true;
        }

        static object CopyValue(object v, Type declared, Dictionary<object, object> map, bool engine)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : (uo is Material mat && engine ? new Material(mat) : uo);
            if (v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            // Each UnityEvent in a clone starts with no listeners here, while Unity's Instantiate
            // copies an event's persistent listeners to the clone.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Delegate) return engine ? null : v;
            if (v is Array arr)
            {
                var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
                for (int i = 0; i < arr.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), arr.GetType().GetElementType(), map, engine), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (var x in list) nl.Add(CopyValue(x, null, map, engine));
                return nl;
            }
            var vt = v.GetType();
            if (vt.IsValueType) return v;
            if (engine) return v;
            if (vt.IsSerializable || vt.GetCustomAttribute<SerializableAttribute>() != null)
            {
                var o = Activator.CreateInstance(vt, true);
                for (var t = vt; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(All))
                        if (!f.IsNotSerialized && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && Serializable(f.FieldType))
                            f.SetValue(o, CopyValue(f.GetValue(v), f.FieldType, map, false));
                return o;
            }
            // In this stub, a field whose class is not marked serializable is set to null on the
            // clone, while Unity does not copy such a field and leaves it as the clone's own
            // constructor and initializers set it.
            return null;
        }

        internal static Object CloneAsset(Object o)
        {
            if (o is Material m) return new Material(m) { name = m.name + "(Clone)" };
            var c = (Object)Activator.CreateInstance(o.GetType(), true);
            for (var t = o.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (var f in t.GetFields(All)) f.SetValue(c, f.GetValue(o));
            c.name = o.name + "(Clone)";
            return c;
        }
    }
}
