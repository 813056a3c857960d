// Stand-in for the Unity player loop, and the driver that host/ and tests call: the scene registry, frames in Unity's message order, coroutines, Invoke, deferred destruction, 2D triggers and input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame advances exactly this much game time (times timeScale), while Unity's frame
        /// time follows the real clock; so Run(1) is 30 frames.
        /// </summary>
        public const float FrameStep = 1f / 30f;
        static readonly List<GameObject> _roots = new List<GameObject>();
        static List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> _invokes = new List<InvokeEntry>();
        static readonly List<(Object obj, float at)> _pendingDestroy = new List<(Object, float)>();
        static readonly HashSet<(Collider2D, Collider2D)> _contacts = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        internal static float time, unscaledTime, realTime, deltaTime = FrameStep, timeScale = 1f;
        internal static int frameCount;
        /// <summary>Set by Application.Quit(); the host ends when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }
        public static event Action BeforeReset;

        class InvokeEntry { public MonoBehaviour mb; public string method; public float at; }
        static readonly List<(int due, Action act)> _nextFrame = new List<(int, Action)>();

        /// <summary>Runs the action in the next frame, after Update: how the plug-in stand-ins deliver their callbacks on the main thread.</summary>
        public static void NextFrame(Action act) => _nextFrame.Add((frameCount + 1, act));
        static void RunNextFrameActions()
        {
            foreach (var item in _nextFrame.FindAll(q => q.due <= frameCount))
            {
                _nextFrame.Remove(item);
                try { item.act(); }
                catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        // ---------- registry ----------
        internal static void Register(GameObject go) { if (!_roots.Contains(go)) _roots.Add(go); }
        internal static void OnRootChanged(GameObject go, bool isRoot)
        {
            if (!go._inScene) return;
            if (isRoot) Register(go); else _roots.Remove(go);
        }
        internal static int RootIndex(GameObject go) => _roots.IndexOf(go);
        internal static IEnumerable<GameObject> Roots() => _roots.Where(g => !g._destroyed).ToList();
        public static IEnumerable<GameObject> AllGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in _roots.ToArray()) Walk(r.transform, list);
            return list;
        }
        static void Walk(Transform t, List<GameObject> list)
        {
            if (t._gameObject._destroyed) return;
            list.Add(t._gameObject);
            foreach (var c in t._children.ToArray()) Walk(c, list);
        }
        static IEnumerable<GameObject> Subtree(GameObject go) { var l = new List<GameObject>(); Walk(go.transform, l); return l; }

        // ---------- messages ----------
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            _methods[(type, name)] = m;
            return m;
        }

        /// <summary>Calls a message by name on any access level; a Start that is a coroutine is started.</summary>
        internal static object SendMessageTo(object target, string name, object arg = null)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                var r = m.Invoke(target, ps.Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && target is MonoBehaviour mb && mb) mb.StartCoroutine(e);
                return r;
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
            return null;
        }

        static IEnumerable<MonoBehaviour> Behaviours(GameObject go) => go._components.OfType<MonoBehaviour>().ToArray();

        /// <summary>Sends a message to every MonoBehaviour of every object, as Unity does for application and level messages.</summary>
        internal static void Broadcast(string name, object arg = null)
        {
            foreach (var go in AllGameObjects())
                foreach (var mb in Behaviours(go)) SendMessageTo(mb, name, arg);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy)
            {
                mb._awoken = true;
                SendMessageTo(mb, "Awake");
                if (mb._enabled && !mb._destroyed && mb.gameObject.activeInHierarchy) SendMessageTo(mb, "OnEnable");
            }
        }

        internal static void OnActiveChanged(GameObject go, bool active)
        {
            foreach (var g in Subtree(go))
            {
                if (g != go && !g._activeSelf) continue;
                if (g != go && !IsActiveUnder(g, go)) continue;
                foreach (var mb in Behaviours(g))
                {
                    if (mb._destroyed) continue;
                    if (active)
                    {
                        if (!g.activeInHierarchy) break;
                        if (!mb._awoken) { mb._awoken = true; SendMessageTo(mb, "Awake"); }
                        if (mb._enabled && !mb._destroyed && g.activeInHierarchy) SendMessageTo(mb, "OnEnable");
                    }
                    else
                    {
                        if (mb._awoken && mb._enabled) SendMessageTo(mb, "OnDisable");
                        foreach (var co in CoroutinesOf(mb)) co.Stop();
                    }
                }
            }
        }
        static bool IsActiveUnder(GameObject g, GameObject top)
        {
            for (var t = g.transform; t != null && t._gameObject != top; t = t._parent) if (!t._gameObject._activeSelf) return false;
            return true;
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb)) return;
            if (enabled)
            {
                if (!mb._awoken) { mb._awoken = true; SendMessageTo(mb, "Awake"); }
                SendMessageTo(mb, "OnEnable");
            }
            else SendMessageTo(mb, "OnDisable");
        }

        // ---------- destruction ----------
        internal static void ScheduleDestroy(Object obj, float t) { _pendingDestroy.Add((obj, time + t)); }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go);
                bool active = go.activeInHierarchy;
                foreach (var g in all)
                {
                    bool gActive = g.activeInHierarchy;
                    foreach (var mb in Behaviours(g))
                    {
                        if (g._inScene && gActive && mb._awoken && mb._enabled && !mb._destroyed) SendMessageTo(mb, "OnDisable");
                    }
                }
                foreach (var g in all)
                    foreach (var mb in Behaviours(g))
                        if (g._inScene && mb._awoken && !mb._destroyed) SendMessageTo(mb, "OnDestroy");
                foreach (var g in all)
                {
                    foreach (var c in g._components) { c._destroyed = true; if (c is MonoBehaviour m) foreach (var co in CoroutinesOf(m)) co.Stop(); }
                    g._destroyed = true;
                }
                go.transform._parent?._children.Remove(go.transform);
                _roots.Remove(go);
            }
            else if (obj is Component c)
            {
                // Destroying a Transform takes the whole object down here; Unity refuses and logs
                // an error instead.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb && c.gameObject._inScene)
                {
                    if (mb._awoken && mb._enabled && c.gameObject.activeInHierarchy) SendMessageTo(mb, "OnDisable");
                    if (mb._awoken) SendMessageTo(mb, "OnDestroy");
                    foreach (var co in CoroutinesOf(mb)) co.Stop();
                }
                c._destroyed = true;
                c.gameObject?._components.Remove(c);
            }
            else obj._destroyed = true;
        }

        // ---------- coroutines ----------
        internal static IEnumerable<Coroutine> CoroutinesOf(MonoBehaviour mb) => _coroutines.Where(c => c._owner == mb && !c._done).ToList();

        internal static void StartCoroutine(Coroutine co)
        {
            _coroutines.Add(co);
            co._frameStarted = frameCount;
            Advance(co);
        }

        static void Advance(Coroutine co)
        {
            co._wait = null;
            while (co._stack.Count > 0 && !co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Stop(); break; }
                if (co._done) return;
                if (!moved) { if (co._stack.Count > 0) co._stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e && !(y is CustomYieldInstruction) && !(y is WWW)) { co._stack.Push(e); continue; }
                co._wait = y ?? NextFrameMarker;
                co._frameStarted = frameCount;
                if (y is WaitForSeconds w) co._waitUntil = time + w.m_Seconds;
                return;
            }
            co._done = true;
        }
        static readonly object NextFrameMarker = new object();

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co._wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return time >= co._waitUntil;
            if (w is Coroutine other) return other._done;
            if (w is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (w is WWW www) return www.isDone;
            if (w is AsyncOperation op) return op.isDone;
            return frameCount > co._frameStarted;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done) continue;
                var owner = co._owner;
                if (!owner || !owner.gameObject || !owner.gameObject.activeInHierarchy) { co.Stop(); continue; }
                if (Ready(co, endOfFrame)) Advance(co);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        // ---------- Invoke ----------
        internal static void AddInvoke(MonoBehaviour mb, string m, float t) => _invokes.Add(new InvokeEntry { mb = mb, method = m, at = time + t });
        internal static void CancelInvoke(MonoBehaviour mb, string m) => _invokes.RemoveAll(e => e.mb == (object)mb && (m == null || e.method == m));
        internal static bool IsInvoking(MonoBehaviour mb, string m) => _invokes.Any(e => e.mb == (object)mb && (m == null || e.method == m));
        static void RunInvokes()
        {
            foreach (var e in _invokes.ToArray())
            {
                if (!_invokes.Contains(e)) continue;
                if (!e.mb) { _invokes.Remove(e); continue; }
                if (time < e.at) continue;
                _invokes.Remove(e);
                if (e.mb.gameObject.activeInHierarchy) SendMessageTo(e.mb, e.method);
            }
        }

        // ---------- the frame ----------
        /// <summary>Runs one frame: Start, triggers, Update, Invoke, coroutines, LateUpdate, end of frame, destruction.</summary>
        public static void Step()
        {
            frameCount++;
            deltaTime = FrameStep * timeScale;
            time += deltaTime;
            // Unscaled and real time also move by a fixed step per frame rather than by the wall
            // clock as in Unity.
            unscaledTime += FrameStep;
            realTime += FrameStep;
            Input.BeginFrame();

            var live = AllGameObjects().Where(g => g._inScene && g.activeInHierarchy).ToList();
            foreach (var canvas in live.SelectMany(g => g._components.OfType<Canvas>())) canvas.FitScreen();
            var behaviours = live.SelectMany(Behaviours).ToList();
            foreach (var mb in behaviours)
                if (!mb._started && mb._awoken && mb._enabled && Object.Alive(mb) && mb.gameObject.activeInHierarchy)
                { mb._started = true; SendMessageTo(mb, "Start"); }
            // 2D contacts are checked once per frame, just before Update, and FixedUpdate is never
            // sent; Unity runs physics and FixedUpdate on their own fixed timestep, zero or more
            // times a frame.
            Physics2DStep();
            foreach (var mb in behaviours) if (Live(mb) && mb._started) SendMessageTo(mb, "Update");
            RunNextFrameActions();
            RunInvokes();
            RunCoroutines(false);
            foreach (var mb in behaviours) if (Live(mb) && mb._started) SendMessageTo(mb, "LateUpdate");
            RunCoroutines(true);
            foreach (var p in _pendingDestroy.ToArray())
                if (p.at <= time) { _pendingDestroy.Remove(p); DestroyNow(p.obj); }
            SceneManagement.SceneManager.EndOfFrame();
            Input.EndFrame();
        }
        static bool Live(MonoBehaviour mb) => Object.Alive(mb) && mb._enabled && mb.gameObject.activeInHierarchy;

        /// <summary>Runs frames until that much (scaled) game time has passed; at least one frame.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameStep - 1e-4));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }

        // ---------- physics 2D ----------
        static void Physics2DStep()
        {
            var cols = AllGameObjects().Where(g => g._inScene && g.activeInHierarchy)
                .SelectMany(g => g._components.OfType<Collider2D>()).Where(c => c.enabled && !c._destroyed).ToList();
            var hasBody = cols.Select(c => c.attachedRigidbody != null).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    var a = cols[i]; var b = cols[j];
                    if (a.gameObject == b.gameObject) continue;
                    if (!hasBody[i] && !hasBody[j]) continue;
                    if (a.Overlaps(b))
                        now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            foreach (var p in _contacts.ToArray())
                if (!now.Contains(p)) { _contacts.Remove(p); Contact(p, "Exit"); }
            foreach (var p in now)
                if (_contacts.Add(p)) Contact(p, "Enter"); else Contact(p, "Stay");
        }
        static void Contact((Collider2D a, Collider2D b) p, string phase)
        {
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            Send(p.a, p.b, trigger, phase);
            Send(p.b, p.a, trigger, phase);
        }
        static void Send(Collider2D self, Collider2D other, bool trigger, string phase)
        {
            if (self._destroyed || self.gameObject == null || self.gameObject._destroyed) return;
            if (phase != "Exit" && !self.gameObject.activeInHierarchy) return;
            object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
            // Only behaviours on the collider's own object are told, and Enter and Stay skip
            // disabled behaviours, while Unity also sends trigger and collision messages to
            // disabled ones.
            foreach (var mb in Behaviours(self.gameObject))
                if (Object.Alive(mb) && (phase == "Exit" || mb._enabled)) SendMessageTo(mb, (trigger ? "OnTrigger" : "OnCollision") + phase + "2D", arg);
        }

        // ---------- input drivers ----------
        /// <summary>Pointer down, up and click on the object, through the EventSystems handlers, as a finger would.</summary>
        public static void Tap(GameObject target)
        {
            if (target == null) throw new ArgumentNullException(nameof(target));
            // No raycast is made: the target gets the events even when another object covers it,
            // where in Unity the topmost object under the pointer would.
            var screen = ScreenPointOf(target);
            var data = new PointerEventData(EventSystem.current) { position = screen, pressPosition = screen, button = PointerEventData.InputButton.Left };
            data.pointerCurrentRaycast = data.pointerPressRaycast = new RaycastResult { gameObject = target, screenPosition = screen };
            Input.Press(screen);
            var down = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            var clickTarget = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerPress = down ?? clickTarget;
            data.rawPointerPress = target;
            data.eligibleForClick = true;
            Step();
            Input.Release(screen);
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (clickTarget != null && (clickTarget == data.pointerPress || down == null)) ExecuteEvents.Execute(clickTarget, data, ExecuteEvents.pointerClickHandler);
            Step();
        }

        /// <summary>The key (a KeyCode name, any case) is held during the next frame.</summary>
        public static void Key(string key)
        {
            Input.Queue((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
            Step();
        }

        /// <summary>A finger goes down at one screen point, moves over ten frames to the other and lifts, with the drag handlers of the object under it.</summary>
        public static void Drag(Vector2 from, Vector2 to)
        {
            const int steps = 10;
            var target = EventSystem.RaycastTop(from);
            var data = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
            data.pointerCurrentRaycast = data.pointerPressRaycast = new RaycastResult { gameObject = target, screenPosition = from };
            Input.Press(from);
            GameObject dragTarget = null;
            if (target != null)
            {
                data.pointerPress = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
                dragTarget = ExecuteEvents.GetEventHandler<IDragHandler>(target);
                data.pointerDrag = dragTarget;
            }
            Step();
            bool began = false;
            for (int i = 1; i <= steps; i++)
            {
                var p = Vector2.Lerp(from, to, i / (float)steps);
                data.delta = p - data.position;
                data.position = p;
                Input.Move(p);
                if (dragTarget != null)
                {
                    // The drag begins on the first move, with no initializePotentialDrag and no
                    // drag threshold, both of which Unity's input module applies.
                    if (!began) { began = true; data.dragging = true; ExecuteEvents.Execute(dragTarget, data, ExecuteEvents.beginDragHandler); }
                    ExecuteEvents.Execute(dragTarget, data, ExecuteEvents.dragHandler);
                }
                Step();
            }
            Input.Release(to);
            // No drop event is sent to the object under the release point, as Unity's input module
            // would.
            if (data.pointerPress != null) ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (dragTarget != null && began) { data.dragging = false; ExecuteEvents.Execute(dragTarget, data, ExecuteEvents.endDragHandler); }
            Step();
        }

        /// <summary>The screen point of an object: its rect's centre for UI, else through the main camera.</summary>
        public static Vector2 ScreenPointOf(GameObject go)
        {
            var p = go.transform.position;
            if (go.transform is RectTransform rt)
            {
                var c = new Vector3[4]; rt.GetWorldCorners(c);
                return (c[0] + c[2]) / 2;
            }
            return Camera.main != null ? (Vector2)Camera.main.WorldToScreenPoint(p) : (Vector2)p;
        }

        /// <summary>What the screen shows: one line per active object that draws something or holds a Text, with the text.</summary>
        public static string ScreenText()
        {
            var sb = new StringBuilder();
            foreach (var go in AllGameObjects())
            {
                if (!go._inScene || !go.activeInHierarchy) continue;
                string line = null;
                foreach (var c in go._components)
                {
                    if (c is UI.Text t && t.enabled && Visible(go)) { line = go.name + ": " + t.text; break; }
                    if ((c is Renderer r && r.enabled) || (c is UI.Graphic g && g.enabled && Visible(go) && g.DrawsSomething())) line = go.name;
                }
                if (line != null) sb.AppendLine(line);
            }
            return sb.ToString();
        }
        static bool Visible(GameObject go)
        {
            for (var t = go.transform; t != null; t = t._parent)
                foreach (var cg in t._gameObject._components.OfType<CanvasGroup>())
                    if (cg.enabled && cg.alpha <= 0f) return false;
            return true;
        }

        /// <summary>A fresh engine: no objects, time 0, preferences reloaded from GAME_DATA_PATH.</summary>
        public static void Reset()
        {
            BeforeReset?.Invoke();
            foreach (var g in AllGameObjects()) { g._destroyed = true; foreach (var c in g._components) c._destroyed = true; }
            _roots.Clear(); _coroutines.Clear(); _invokes.Clear(); _nextFrame.Clear(); _pendingDestroy.Clear(); _contacts.Clear();
            time = unscaledTime = realTime = 0; frameCount = 0; timeScale = 1f; deltaTime = FrameStep;
            QuitRequested = false;
            Input.ResetState();
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.ResetState();
            Camera.ResetState();
            Application.ResetState();
            AssetBundle.UnloadAllAssetBundles(false);
            EventSystem.current = null;
        }
    }
}
