/*
 * Fills a RawImage with a blurred capture of what is rendered beneath its own canvas, refreshed
 * every frame while updateBlur is set. LoadBlur gets or adds the BlurBackground and RawImage
 * components, takes the first capture, then sets uvRect so the image shows only the screen region
 * it covers. Each capture hides this object and renders, through BlurBackground, every camera with
 * a lower depth than the canvas camera. It then renders the canvas camera with every canvas at or
 * above this one switched off, and blurs the result. Only Screen Space - Camera canvases are
 * captured; other modes just log.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor.Item
{
	public class BlurBGBehaviour:MonoBehaviour
	{
		private RawImage rawImage;
		private BlurBackground blurBG;
		public bool updateBlur = true;
        List<Canvas> canvasCache = new List<Canvas>();

		public BlurBGBehaviour() {}

		void Start()
		{
			LoadBlur();
		}

		public void LoadBlur()
		{
			blurBG = gameObject.GetComponent<BlurBackground>();
			if (blurBG == null)
			{
				blurBG = gameObject.AddComponent<BlurBackground>();
			}

			blurBG.Init();

			rawImage = gameObject.GetComponent<RawImage>();
			if (rawImage == null)
			{
				rawImage = gameObject.AddComponent<RawImage>();
			}
			rawImage.enabled = true;

			BlurBG();

			SetUV();
		}

		void BlurBG()
		{
			// Deactivating this object keeps the previous blurred image out of the new capture.
			// The object is reactivated at the end whether or not a capture was made.
			gameObject.SetActive(false);
			var cams = Camera.allCameras;
            var canvas = rawImage.canvas;
            if (canvas.renderMode == RenderMode.ScreenSpaceCamera)
            {
                var currCamera = canvas.worldCamera;
                // Cameras are visited in the order Camera.allCameras returns them, without
                // sorting, and each one with a lower depth than the canvas camera is rendered.
                for (int i = 0; i < cams.Length; i++)
                {
                    if (currCamera.depth > cams[i].depth)
                    {
                        blurBG.targetCameraObj = cams[i].gameObject;
                        blurBG.Render();
                    }
                }
                RenderCanvasCamera();

                blurBG.Blur1();
                blurBG.isBlurred = true;
            }
            else
            {
                Debug.Log("***************Canvas.renderMode模式不对*****************");
            }
			gameObject.SetActive(true);
        }
        


        /// <summary>
        /// True when both canvases render through the same camera and canvas has the same or a
        /// higher sortingOrder. With currCanvas at 5, orders 5 and 7 match and 3 does not. The
        /// equal case includes the current canvas itself, so the blur image's own canvas is hidden
        /// too.
        /// </summary>
        bool IsSameCameraAndAbove(Canvas currCanvas, Canvas canvas)
        {
            if (canvas.worldCamera == currCanvas.worldCamera)
            {
                return canvas.sortingOrder >= currCanvas.sortingOrder;
            }

            return false;
        }


        private void RenderCanvasCamera()
        {
            var canvas = rawImage.canvas;
            var currCamera = canvas.worldCamera;

            var canvases = GameObject.FindObjectsOfType<Canvas>();

            // Canvases this method disables are kept in canvasCache, so only those are enabled
            // again after the render.
            canvasCache.Clear();
            for (int i = 0, iMax = canvases.Length; i < iMax; i++)
            {
                if (IsSameCameraAndAbove(canvas, canvases[i]))
                {
                    canvasCache.Add(canvases[i]);
                    canvases[i].enabled = false;
                }
            }

            blurBG.targetCameraObj = currCamera.gameObject;
            blurBG.Render();

            for (int i = 0, iMax = canvasCache.Count; i < iMax; i++)
            {
                canvasCache[i].enabled = true;
            }
        }

		/// <summary>
		/// While updateBlur is true, the full capture runs every frame, including the camera
		/// renders and the scene-wide canvas search.
		/// </summary>
		void Update()
		{
			if(updateBlur)
			{
				BlurBG();
			}
		}

		/// <summary>
		/// Scratch buffer shared by all instances. GetWorldCorners fills it bottom-left, top-left,
		/// top-right, bottom-right, so index 0 and index 2 are opposite corners.
		/// </summary>
		static Vector3[] worldCornersCache = new Vector3[4];

		/// <summary>
		/// Builds a 0..1 viewport rect from corner 0 and corner 2. For overlay canvases, world
		/// positions are pixels, so a corner at x 480 on a 1920-wide screen gives 0.25. Other modes
		/// project the corners through the canvas camera. A null canvas falls back to the nearest
		/// parent canvas.
		/// </summary>
		public static Rect RectTransformToViewportSpace(RectTransform uiElement, Canvas canvas)
		{
			uiElement.GetWorldCorners(worldCornersCache);

			if (!canvas)
			{
				canvas = uiElement.GetComponentInParent<Canvas>();
			}

			if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
			{
				for (int i = 0, iMax = worldCornersCache.Length; i < iMax; i++)
				{
					worldCornersCache[i].x /= Screen.width;
					worldCornersCache[i].y /= Screen.height;
				}
			}
			else
			{
				var camera = canvas.worldCamera;
				for (int i = 0, iMax = worldCornersCache.Length; i < iMax; i++)
				{
					worldCornersCache[i] = camera.WorldToViewportPoint(worldCornersCache[i]);
				}
			}

			var rect = new Rect(
				worldCornersCache[0].x,
				worldCornersCache[0].y,
				worldCornersCache[2].x - worldCornersCache[0].x,
				worldCornersCache[2].y - worldCornersCache[0].y
			);

			return rect;
		}

		private void SetUV()
		{
			var rect = RectTransformToViewportSpace((this.transform as RectTransform), rawImage.canvas);
			rawImage.uvRect = rect;
		}

		private void SetUV2()
		{
			Rect rectangle = gameObject.GetComponent<RectTransform>().rect;
			Vector2 rectanglewith = new Vector2(rectangle.width, rectangle.height);
			Vector2 pivot = gameObject.GetComponent<RectTransform>().pivot;
			Vector3 _model = new Vector3(gameObject.transform.localPosition.x - rectanglewith.x * pivot.x, gameObject.transform.localPosition.y - rectanglewith.y * pivot.y, 0);
			Vector3 pos = gameObject.transform.parent.TransformPoint(_model);
			Vector3 tempPos1 = Camera.main.WorldToScreenPoint(pos);
			Canvas canvas = gameObject.transform.GetComponentInParent<Canvas>();
			float canvasheight = canvas.gameObject.GetComponent<RectTransform>().rect.height;
			float canvaswidth = canvas.gameObject.GetComponent<RectTransform>().rect.width;
			rawImage.uvRect = new Rect(tempPos1.x / Screen.width, tempPos1.y / Screen.height, rectanglewith.x / canvaswidth, rectanglewith.y / canvasheight);
		}
	}
}
