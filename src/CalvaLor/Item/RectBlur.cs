/*
 * Shows a blurred copy of what lies behind a UI element. Cameras beneath the canvas camera are
 * rendered into a downsampled temporary RenderTexture that the RawImage displays, and unless
 * ignoreCurrentCamera is set the canvas camera's lower canvases are rendered there too. Start
 * launches a coroutine that sets _updateFlag, and LateUpdate consumes it by rendering, blurring
 * with two shader passes per iteration through a swap texture, and setting the RawImage's uvRect
 * to the element's viewport rectangle. The texture properties create pooled RenderTextures on
 * demand and rebuild them when the screen width changes, while ReleaseTexture and OnDestroy return
 * them. Cameras are rendered only for ScreenSpaceCamera canvases.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace CalvaLor.Item
{
    [RequireComponent(typeof(RawImage), typeof(RectTransform))]
    public class RectBlur : MonoBehaviour
    {
        /// <summary>
        /// Source for the material built on demand by blurMaterial; without it Blur logs and leaves
        /// the texture unblurred.
        /// </summary>
        public Shader blurShader;

        /// <summary>
        /// Right-shift applied to the screen size for the render textures: 0 keeps full size, 1
        /// halves it (1920 becomes 960), and 5 gives a thirty-second.
        /// </summary>
        [Range(0, 5)]
        public int downsample = 1;

        /// <summary>
        /// Sample offset passed to the shader, scaled by 1/2^downsample in Blur to match the
        /// smaller texture.
        /// </summary>
        [Range(0, 50)]
        public float blurSize;

        /// <summary>
        /// Number of two-pass rounds; each later round widens the offset by one more unit.
        /// </summary>
        [Range(1, 4)]
        public int blurIterations = 2;

        /// <summary>
        /// When set, the canvas camera itself is not rendered into the texture, so only lower-depth
        /// cameras contribute.
        /// </summary>
        public bool ignoreCurrentCamera;

        Coroutine _updateBlurThread;
        /// <summary>
        /// Set by UpdateBlurLate and cleared in LateUpdate, so several requests within one frame
        /// lead to a single render and blur.
        /// </summary>
        bool _updateFlag;

        /// <summary>
        /// Shared by all instances and overwritten on every RectTransformToViewportSpace call, so
        /// no corner array is allocated per call.
        /// </summary>
        private static Vector3[] worldCornersCache = new Vector3[4];
        RawImage _rawImage;
        Material _blurMaterial;
        RenderTexture _texture;
        RenderTexture _swapTexture;
        /// <summary>
        /// Disabled helper camera that canvases are parked on while the canvas camera renders;
        /// created once by GetTempCamera.
        /// </summary>
        Camera _copyedCamera;

        /// <summary>
        /// Reused list of the canvases moved to the helper camera, so each one can be put back on
        /// the original camera afterwards.
        /// </summary>
        List<Canvas> canvasCache = new List<Canvas>();

        public RawImage rawImage
        {
            get
            {
                if (_rawImage == null)
                {
                    _rawImage = GetComponent<RawImage>(); ;
                }

                return _rawImage;
            }
        }

        public Material blurMaterial
        {
            get
            {
                // Created on first use from blurShader and destroyed in OnDestroy; stays null
                // while no shader is set.
                if (!_blurMaterial && blurShader != null)
                {
                    _blurMaterial = new Material(blurShader);
                }

                return _blurMaterial;
            }
        }

        public RenderTexture texture
        {
            get
            {
                if (_texture != null)
                {
                    // The texture is reused while its width still matches the screen width shifted
                    // by downsample; after a resolution or downsample change it is released and
                    // built again.
                    if (_texture.width == (Screen.width >> downsample))
                    {
                        return _texture;
                    }
                    else
                    {
                        ReleaseTexture();
                    }
                }

                //创建降采样后的RT
                if (_texture == null)
                {
                    int rtWidth = Screen.width >> downsample;
                    int rtHeight = Screen.height >> downsample;
                    // Taken from Unity's temporary pool, so it goes back through ReleaseTexture
                    // rather than being destroyed.
                    _texture = RenderTexture.GetTemporary(rtWidth, rtHeight, 24, RenderTextureFormat.ARGB32);
                    _texture.wrapMode = TextureWrapMode.Clamp;
                    _texture.antiAliasing = 8;

                    //赋值纹理
                    rawImage.texture = _texture;
                }

                return _texture;
            }
        }

        public RenderTexture swapTexture
        {
            get
            {
                if (_swapTexture != null)
                {
                    // Reading texture here may itself rebuild the main texture, so the swap
                    // texture always follows its current width, depth and format.
                    if (_swapTexture.width == texture.width)
                    {
                        return _swapTexture;
                    }
                    else
                    {
                        ReleaseSwapTexture();
                    }
                }

                if (_swapTexture == null)
                {
                    _swapTexture = RenderTexture.GetTemporary(texture.width, texture.height, texture.depth, texture.format);
                    _swapTexture.wrapMode = TextureWrapMode.Clamp;
                }

                return _swapTexture;
            }
        }

        protected void OnDestroy()
        {
            ReleaseTexture();
            // The material was created by the blurMaterial property, so this component destroys
            // it.
            if (_blurMaterial != null)
            {
                Destroy(_blurMaterial);
                _blurMaterial = null;
            }
        }

        [ContextMenu("UpdateBlurLate")]
        public void UpdateBlurLate()
        {
            // Only records the request; the render and blur run in the next LateUpdate.
            _updateFlag = true;
        }


        protected void ReleaseTexture()
        {
            if (_texture)
            {
                // The RawImage is cleared first so it does not keep pointing at a texture returned
                // to the pool.
                rawImage.texture = null;
                RenderTexture.ReleaseTemporary(_texture);
                _texture = null;
            }
            // The swap texture is sized from the main one, so it is released along with it.
            ReleaseSwapTexture();
        }

        protected void ReleaseSwapTexture()
        {
            if (_swapTexture)
            {
                RenderTexture.ReleaseTemporary(_swapTexture);
                _swapTexture = null;
            }
        }

        void Start()
        {
            if (_updateBlurThread == null)
            {
                // A 0.001 s duration and no interval request one blur, then end the coroutine at
                // the first check after that much real time has passed.
                StartUpdateBlur(0.001f, 0);
            }
        }

        void RenderCameraToTexture(Camera camera)
        {
            //保存当前targetTexture
            RenderTexture oldTargetTexture = camera.targetTexture;
            // The camera draws into the blur texture only for this call; its previous target is
            // restored so its normal output is unchanged.
            camera.targetTexture = texture;
            camera.Render();
            //重置targetTexture
            camera.targetTexture = oldTargetTexture;
        }

        /// <summary>
        /// 渲染摄像机(将当前摄像机深度小的Camera渲染在当前的RenderTexture上)
        /// </summary>
        void RenderCameras()
        {
            Camera[] cameras = Camera.allCameras;
            Canvas canvas = rawImage.canvas;
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                //渲染模式是屏幕空间摄像机
                Camera currCamera = canvas.worldCamera;
                for (int i = 0; i < cameras.Length; i++)
                {
                    Camera cm = cameras[i];
                    // Picks cameras other than the canvas camera that draw to the screen with
                    // lower depth, the ones drawn beneath the UI, and renders them in
                    // Camera.allCameras order.
                    if (cm != currCamera && cm.targetTexture == null && currCamera.depth > cm.depth)
                    {
                        RenderCameraToTexture(cm);
                    }
                }

                if (!ignoreCurrentCamera)
                {
                    //非忽略当前摄像机的情况下，渲染canvas下的摄像机
                    RenderCanvasCamera();
                }
            }
            else
            {
                // Other render modes get no camera pass, but LateUpdate still blurs the texture
                // and sets the UV rect.
                Debug.Log("***************Canvas.renderMode模式不对*****************");
            }
        }


        /// <summary>
        /// 模糊背景
        /// </summary>
        void BlurBG()
        {
            Blur(texture);
        }

        /// <summary>
        /// 高斯模糊处理
        /// </summary>
        public void Blur(RenderTexture cameraRenderTexture)
        {
            // Offset scale of 1/2^downsample: downsample 1 gives 0.5, so blurSize 10 becomes 5 on
            // the half-size texture.
            float widthMod = 1.0f / (1.0f * (1 << downsample));
            RenderTexture rt = swapTexture;   //获取临时的交换变量
            if (blurMaterial != null)
            {
                //设置材质参数
                blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));


                // Each round blits source to swap with pass 1 and back with pass 2, so the result
                // always ends in the texture passed in. Round i adds i to the offset: a base of 5
                // gives 5, 6, 7, 8 over four rounds.
                for (int i = 0; i < blurIterations; i++)
                {
                    float iterationOffs = (i * 1.0f);
                    blurMaterial.SetVector("_Parameter", new Vector4(blurSize * widthMod + iterationOffs, -blurSize * widthMod - iterationOffs, 0.0f, 0.0f));
                    //pass1  使用blur材质，并把结果放在交换RT上
                    Graphics.Blit(cameraRenderTexture, rt, blurMaterial, 1);
                    //pass2  使用blur材质，使用交换RT作为材质，放在第一个传递进来的RT上
                    Graphics.Blit(rt, cameraRenderTexture, blurMaterial, 2);
                }
            }
            else
            {
                Debug.Log("BlurBackground blur(cameraRenderTexture) blurMaterial is null ");
            }

            // Bilinear filtering smooths the low-resolution texture when the RawImage scales it
            // up.
            cameraRenderTexture.filterMode = FilterMode.Bilinear;
        }

        /// <summary>
        /// 判断摄像机是否相同，且层级大于等于当前Canvas
        /// </summary>
        /// <returns><c>true</c>, if same camera and above, <c>false</c> otherwise.</returns>
        /// <param name="currCanvas">Curr canvas.</param>
        /// <param name="canvas">Canvas.</param>
        bool IsSameCameraAndAbove(Canvas currCanvas, Canvas canvas)
        {
            // Canvases on another camera never match; on the same camera an equal sortingOrder
            // counts, so the blur's own canvas is included.
            if (canvas.worldCamera == currCanvas.worldCamera)
            {
                //相同摄像机
                return canvas.sortingOrder >= currCanvas.sortingOrder;
            }
            return false;
        }

        /// <summary>
        /// 获取临时摄像机
        /// </summary>
        /// <returns>The temp camera.</returns>
        Camera GetTempCamera()
        {
            if (_copyedCamera == null)
            {
                GameObject go = new GameObject();
                _copyedCamera = go.AddComponent<Camera>();
                _copyedCamera.transform.SetParent(this.transform);
                // Kept disabled so it never renders by itself; it only holds the canvases moved
                // off the canvas camera.
                _copyedCamera.enabled = false;
            }

            return _copyedCamera;
        }


        void RenderCanvasCamera()
        {
            Canvas currCanvas = rawImage.canvas; ;
            Camera currCamera = currCanvas.worldCamera;

            canvasCache.Clear();

            Camera copyedCamera = GetTempCamera();
            copyedCamera.enabled = false;

            //当前canvas需要渲染到rendertexture上摄像机信息
            Canvas[] canvases = GameObject.FindObjectsOfType<Canvas>();
            foreach (var canvas in canvases)
            {
                if (IsSameCameraAndAbove(currCanvas, canvas))
                {
                    //相同摄像机
                    canvasCache.Add(canvas);
                    canvas.worldCamera = copyedCamera;
                }
            }

            RenderCameraToTexture(currCamera);

            // The moved canvases are put back on the original camera right after the render.
            for (int i = 0, length = canvasCache.Count; i < length; i++)
            {
                canvasCache[i].worldCamera = currCamera;
            }
        }

        /// <summary>
        /// 开始更新模糊图像-指定持续时间和间隔
        /// </summary>
        public void StartUpdateBlur(float duration, float interval)
        {
            // Only one update coroutine runs at a time; a new call replaces the previous schedule.
            if (_updateBlurThread != null)
            {
                StopCoroutine(_updateBlurThread);
                _updateBlurThread = null;
            }

            _updateBlurThread = StartCoroutine(UpdateBlurThread(duration, interval));
        }


        protected void LateUpdate()
        {
            if (_updateFlag)
            {
                // Order matters: the cameras fill the texture, the blur runs on it, then the UV
                // rect selects the part behind this element.
                RenderCameras();
                Blur(texture);
                SetUV();

                _updateFlag = false;
            }
        }

        IEnumerator UpdateBlurThread(float duration, float interval)
        {
            var start = Time.realtimeSinceStartup;

            var wfeof = new WaitForEndOfFrame();
            // A null wait makes each loop step last one frame; a positive interval makes each step
            // wait that many seconds instead.
            WaitForSeconds intervalDelay = null;
            if (interval > 0)
            {
                intervalDelay = new WaitForSeconds(interval);
            }

            // A duration of zero or less keeps requesting blurs until the coroutine is stopped.
            do
            {
                UpdateBlurLate();
                yield return intervalDelay;
            }
            while (duration <= 0 || start + duration > Time.realtimeSinceStartup);

            // When the schedule ends only the swap texture is returned; the blurred main texture
            // stays on the RawImage.
            ReleaseSwapTexture();
        }

        void SetUV()
        {
            //计算rawImage在屏幕上的位置，并调整UV
            Rect uv = RectTransformToViewportSpace(transform as RectTransform, rawImage.canvas);
            rawImage.uvRect = uv;

            //set raw image visible
            if (!rawImage.enabled)
            {
                rawImage.enabled = true;
            }
        }

        public static Rect RectTransformToViewportSpace(RectTransform uiElement, Canvas canvas)
        {
            // Unity returns the corners bottom-left, top-left, top-right, bottom-right, so corners
            // 0 and 2 give the origin and the opposite corner.
            uiElement.GetWorldCorners(worldCornersCache);
            if (!canvas)
                canvas = uiElement.GetComponentInParent<Canvas>();

            // In overlay mode world corners are screen pixels, so dividing by the screen size
            // gives viewport values: an element from (480,270) to (1440,810) on 1920x1080 becomes
            // Rect(0.25, 0.25, 0.5, 0.5).
            if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            {
                for (int i = 0, length = worldCornersCache.Length; i < length; i++)
                {
                    worldCornersCache[i].x /= Screen.width;
                    worldCornersCache[i].y /= Screen.height;
                }
            }
            else
            {
                //其它模式
                var cam = canvas.worldCamera;
                // Other modes project each corner through the canvas camera instead.
                for (int i = 0, length = worldCornersCache.Length; i < length; i++)
                {
                    worldCornersCache[i] = cam.WorldToViewportPoint(worldCornersCache[i]);
                }
            }


            Rect viewportSpaceRect = new Rect(
            worldCornersCache[0].x,
            worldCornersCache[0].y,
            worldCornersCache[2].x - worldCornersCache[0].x,
            worldCornersCache[2].y - worldCornersCache[0].y);
            return viewportSpaceRect;
        }

    }
}
