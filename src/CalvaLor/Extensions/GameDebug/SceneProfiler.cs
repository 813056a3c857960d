/*
 * Measures how much time selected UI graphics or 3D renderers add to rendering, and can flash
 * canvases that change. A measurement turns off the other kind (every canvas for renderers, every
 * renderer for UI) and points the cameras that can see the targets at a RenderTexture. It times
 * passes with all objects of the measured kind off, then passes with only the targets back on, and
 * returns the difference per pass. Everything it switched off is switched back on, and the camera
 * targets are reset afterwards. Separately, enableCanvasCheck attaches a transparent image to each
 * canvas and, before canvases render, blinks any canvas whose graphics moved.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 可视物体渲染探测
    /// </summary>
    public class SceneProfiler {

        /// <summary>
        /// canvas重绘检测助手
        /// </summary>
        public class CanvasTesterImage : Image {

            /// <summary>
            /// 0 means idle; 1 to 5 step through a blink, with odd steps showing the canvas and
            /// even steps hiding it.
            /// </summary>
            int tipUpdate = 0;

            protected override void Awake() {
                base.Awake();
                // Fully transparent and not a raycast target, so adding it to a canvas changes
                // neither the canvas's look nor its input.
                this.color = new Color(0, 0, 0, 0);
                this.raycastTarget = false;
            }

            protected CanvasGroup getGroup() {
                // Adds a CanvasGroup only when none exists and remembers only that one, so
                // OnDestroy removes what this image added and leaves an existing group in place.
                var group = this.gameObject.GetComponent<CanvasGroup>();
                if (!group) {
                    group = this.gameObject.AddComponent<CanvasGroup>();
                    this.myGroup = group;
                }
                return group;
            }

            CanvasGroup myGroup;
            protected override void OnDestroy() {
                if (this.myGroup) {
                    Destroy(this.myGroup);
                }
                base.OnDestroy();
            }

            public void startTipsAnim() {
                // Ignored while a blink is running, so repeated moves do not restart it.
                if (this.tipUpdate == 0) {
                    this.tipUpdate = 1;
                }
            }

            public void Update() {
                // Steps 1 to 5 give alpha 1, 0, 1, 0, 1 over five frames; after step 5 the counter
                // passes 5, the alpha is set to 1 and the blink ends. The CanvasGroup alpha
                // applies to everything under the canvas.
                if (this.tipUpdate != 0) {
                    var group = this.getGroup();
                    group.alpha = this.tipUpdate % 2 == 1 ? 1 : 0;
                    this.tipUpdate++;
                    if (this.tipUpdate > 5) {
                        group.alpha = 1;
                        this.tipUpdate = 0;
                    }
                }
            }
        }

        private static List<CanvasTesterImage> allCanvasCheck;
        /// <summary>
        /// Scratch list reused for every canvas in the will-render callback and cleared before each
        /// fill.
        /// </summary>
        private static List<CanvasRenderer> canvasRenders = new List<CanvasRenderer>();
        static SceneProfiler() {
            SceneProfiler.allCanvasCheck = null;
        }

        /// <summary>
        /// 对界面进行测试
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public static float executeForUI(Func<float> action) {
            // Turns off every enabled 3D renderer so only interface cost is timed, and turns the
            // same ones on again afterwards.
            var children = Array.FindAll(GameObject.FindObjectsOfType<Renderer>(), c => c.enabled);
            each<Renderer>(children, c => c.enabled = false);
            var result = action();
            each<Renderer>(children, c => c.enabled = true);
            return result;
        }

        private static int findCameraLayer(Camera camera) {
            // Returns the lowest layer in the camera's culling mask; mask 20 (layers 2 and 4)
            // gives 2, and an empty mask gives 0.
            var cullMask = camera.cullingMask;
            for (var i = 0; i < 32; i++) {
                if ((cullMask & (1 << i)) != 0) { //默认显示摄像机的第一个图层
                    return i;
                }
            }
            return 0;
        }


        /// <summary>
        /// Result is in seconds per pass: the time with only the uilist graphics on, minus the time
        /// with all graphics off, for the same cameras.
        /// </summary>
        public static float processUI(List<Graphic> uilist, RenderTexture rt, int times) {
            // Clears the target texture to black before any camera draws into it.
            Graphics.Blit(Texture2D.blackTexture, rt);
            // Only the graphics enabled now are switched, so those off before stay off.
            var uis = Array.FindAll(GameObject.FindObjectsOfType<Graphic>(), ui => ui.enabled);
            each<Graphic>(uis, ui => ui.enabled = false);
            var visiableCamera = new List<Camera>();
            foreach (var ui in uilist) {
                var c = ui.canvas.worldCamera;
                // Each canvas camera is timed once even if many graphics share it; canvases with
                // no worldCamera are skipped, and so are cameras already drawing into a texture,
                // so their target is never taken over or later set to null.
                if (c && !visiableCamera.Contains(c) && c.targetTexture == null) {
                    c.targetTexture = rt;
                    visiableCamera.Add(c);
                    // One untimed render right after the camera is redirected, before the measured
                    // passes.
                    c.Render();
                }
            }
            // Collects garbage before the timed passes, so a collection is less likely to fall
            // inside them.
            GC.Collect();

            var min = processRenderTest(times, visiableCamera, null);
            // Only graphics that were enabled at the start can come back on, so a uilist graphic
            // that was already off is not counted.
            each<Graphic>(uis, ui => ui.enabled = uilist.Contains(ui));
            var max = processRenderTest(times, visiableCamera, null);

            each<Camera>(visiableCamera, c => c.targetTexture = null);
            each<Graphic>(uis, ui => ui.enabled = true);
            // For example, 0.004 s with the graphics minus 0.001 s without them gives 0.003 s.
            return max - min;
        }

        public static float dumpUIs(List<List<Graphic>> uilist, RenderTexture rt, int times, List<float> resultList) {
            // Measures each group on its own and appends each result to resultList in order,
            // without clearing the list. Returns the sum; all groups run under one renderer
            // shutdown.
            return executeForUI(() => {
                float all = 0;
                for (int i = 0; i < uilist.Count; i++) {
                    var ut = processUI(uilist[i], rt, times);
                    resultList.Add(ut);
                    all += ut;
                }
                return all;
            });
        }

        public static float dumpUI(List<Graphic> uilist, RenderTexture rt, int times) {
            return executeForUI(() => processUI(uilist, rt, times));
        }

        /// <summary>
        /// 对模型进行测试
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        private static float executeForRender(Func<float> action) {
            // Counterpart of executeForUI: canvases that are enabled now are turned off for the
            // action and turned on again after it.
            var children = Array.FindAll(GameObject.FindObjectsOfType<Canvas>(), c => c.enabled);
            each<Canvas>(children, c => c.enabled = false);
            var result = action();
            each<Canvas>(children, c => c.enabled = true);
            return result;
        }

        /// <summary>
        /// 记录渲染过程中的render情况
        /// </summary>
        /// <param name="times"></param>
        /// <param name="visiableCamera"></param>
        /// <param name="baseTest"></param>
        /// <returns></returns>
        private static float processRenderTest(int times, List<Camera> visiableCamera, GameObject baseTest) {
            // Returns the summed render time of all cameras, averaged per iteration, in seconds:
            // 300 iterations of two cameras at 1 ms each sum to 0.6 s and return 0.002.
            float cost = 0;
            for (int i = 0; i < times; i++) {
                for (int j = 0, c = visiableCamera.Count; j < c; j++) {
                    var item = visiableCamera[j];
                    // Every call in this class passes null, so no layer is changed here.
                    if (baseTest) {
                        baseTest.layer = findCameraLayer(item);
                    }
                    // Canvas updates are forced before the start time is read, so rebuild work
                    // stays out of the measured time.
                    Canvas.ForceUpdateCanvases();
                    var s = Time.realtimeSinceStartup;

                    // Only the last camera of an iteration uses Render; the others use
                    // RenderDontRestore.
                    if (j == c - 1) {
                        item.Render();
                    }
                    else {
                        item.RenderDontRestore();
                    }

                    var e = Time.realtimeSinceStartup - s;
                    cost += e;
                }
            }
            return cost / times;
        }

        public static void disableCanvasCheck() {
            // Destroying each tester also removes the CanvasGroup it added; the callback is
            // removed only when checking was on.
            if (allCanvasCheck != null) {
                foreach (var a in allCanvasCheck) {
                    GameObject.Destroy(a);
                }
                allCanvasCheck = null;
                Canvas.willRenderCanvases -= Canvas_willRenderCanvases;
            }
        }

        /// <summary>
        /// Runs before canvases render. A canvas blinks only when one of its moved CanvasRenderers
        /// belongs to a Graphic whose nearest canvas is that canvas, so a move inside a nested
        /// canvas blinks only the nested one.
        /// </summary>
        static void Canvas_willRenderCanvases() {
            var all = GameObject.FindObjectsOfType<Canvas>();
            foreach (var canvas in all) {
                canvasRenders.Clear();
                canvas.GetComponentsInChildren<CanvasRenderer>(canvasRenders);
                bool hasMoved = false;
                foreach (var a in canvasRenders) {
                    if (a.hasMoved) {
                        var ui = a.GetComponent<Graphic>();
                        if (ui && ui.canvas == canvas) {
                            hasMoved = true;
                            break;
                        }
                    }
                }
                if (hasMoved) {
                    var c = canvas.GetComponent<SceneProfiler.CanvasTesterImage>();
                    if (c) {
                        c.startTipsAnim();
                    }
                }
            }
        }

        public static void enableCanvasCheck(Canvas ingro) {
            // Turns off any earlier check first, so the callback is never subscribed twice and old
            // testers are gone; the canvas passed as ingro gets no tester.
            SceneProfiler.disableCanvasCheck();
            Canvas.willRenderCanvases += Canvas_willRenderCanvases;
            SceneProfiler.allCanvasCheck = new List<CanvasTesterImage>();
            var all = GameObject.FindObjectsOfType<Canvas>();
            foreach (var a in all) {
                if (ingro != a) {
                    var item = a.gameObject.AddComponent<CanvasTesterImage>();
                    allCanvasCheck.Add(item);
                }
            }
        }

        /// <summary>
        /// renders会一起渲染
        /// </summary>
        /// <param name="renders"></param>
        /// <returns></returns>
        private static float processRender(List<Renderer> renders, RenderTexture rt, int times) {
            Graphics.Blit(Texture2D.blackTexture, rt);
            // Only the renderers enabled now are switched, so those off before stay off.
            var othersArr = Array.FindAll(GameObject.FindObjectsOfType<Renderer>(), c => c.enabled);
            var visiarby = GameObject.FindObjectsOfType<Camera>();
            var visiableCamera = new List<Camera>();
            each<Renderer>(othersArr, c => c.enabled = false);
            // Sorted by ascending depth, so lower-depth cameras come first, both when redirected
            // and in each timed pass.
            Array.Sort(visiarby, CameraOrder);
            // Mask of the targets' layers: renderers on layers 0 and 5 give 1 | 32 = 33, and a
            // camera is used when its culling mask shares any bit with it.
            int cullmask = 0;
            foreach (var a in renders) {
                var layer = a.gameObject.layer;
                cullmask |= 1 << (layer);
            }
            for (int i = 0, c = visiarby.Length; i < c; i++) {
                var cam = visiarby[i];
                if ((cam.cullingMask & cullmask) != 0) {
                    // A camera that already has a target texture is left out, so that target is
                    // neither replaced nor reset to null.
                    if (cam.targetTexture == null) {
                        visiableCamera.Add(cam);
                        cam.targetTexture = rt;
                        cam.Render();
                    }
                }
            }

            var cost = processRenderTest(times, visiableCamera, null);

            // As in processUI, only renderers enabled at the start can come back on; the result is
            // the time with the targets minus the time without them, in seconds per pass.
            each<Renderer>(othersArr, c => c.enabled = renders.Contains(c));
            var cost2 = processRenderTest(times, visiableCamera, null);

            each<Camera>(visiableCamera, c => c.targetTexture = null);
            each<Renderer>(othersArr, c => c.enabled = true);
            return cost2 - cost;
        }

        public static float dumpRenders(List<List<Renderer>> renders, RenderTexture rt, int times, List<float> resultList) {
            // Same grouping as dumpUIs, with every enabled canvas off for all groups.
            return executeForRender(() => {
                float all = 0;
                for (int i = 0; i < renders.Count; i++) {
                    var ut = processRender(renders[i], rt, times);
                    resultList.Add(ut);
                    all += ut;
                }
                return all;
            });
        }

        public static float dumpRender(List<Renderer> renders, RenderTexture rt, int times) {
            return executeForRender(() => processRender(renders, rt, times));
        }

        static int CameraOrder(Camera x, Camera y) {
            if (x.depth > y.depth) {
                return +1;
            }

            if (x.depth < y.depth) {
                return -1;
            }

            return 0;
        }

        private static void each<T>(T[] arr, Action<T> active) where T : Component {
            for (int i = 0, c = arr.Length; i < c; i++) {
                active(arr[i]);
            }
        }

        private static void each<T>(List<T> arr, Action<T> active) where T : Component {
            for (int i = 0, c = arr.Count; i < c; i++) {
                active(arr[i]);
            }
        }
    }

}
