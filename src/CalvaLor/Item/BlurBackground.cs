using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor.Item
{
    /// <summary>
    /// Renders the target camera into a screen-sized texture, blurs it, and shows it in the RawImage
    /// on this object: the frosted layer behind a pop-up.
    /// </summary>
    public class BlurBackground : MonoBehaviour
    {
        /// <summary>
        /// The camera whose picture is blurred; the main camera when unset.
        /// </summary>
        public GameObject targetCameraObj;

        /// <summary>
        /// True once the texture holds a blurred capture; Init clears it.
        /// </summary>
        public bool isBlurred;

        public int downsample = 1;
        public float blurSize = 3f;
        public int blurIterations = 2;

        RenderTexture _texture;
        RenderTexture _swapTexture;
        Material _blurMaterial;

        /// <summary>
        /// (Re)creates the textures at the current screen size and shows the first one.
        /// </summary>
        public void Init()
        {
            ReleaseTextures();
            int width = Mathf.Max(1, Screen.width >> downsample);
            int height = Mathf.Max(1, Screen.height >> downsample);
            _texture = RenderTexture.GetTemporary(width, height, 24, RenderTextureFormat.ARGB32);
            _swapTexture = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.ARGB32);
            if (_blurMaterial == null)
            {
                _blurMaterial = new Material(Shader.Find("Hidden/FastBlur"));
            }

            RawImage rawImage = GetComponent<RawImage>();
            if (rawImage != null)
            {
                rawImage.texture = _texture;
            }
            isBlurred = false;
        }

        /// <summary>
        /// Draws the target camera into the texture; the camera's own target is restored after.
        /// </summary>
        public void Render()
        {
            if (_texture == null)
            {
                Init();
            }

            Camera cam = targetCameraObj != null ? targetCameraObj.GetComponent<Camera>() : Camera.main;
            if (cam == null)
            {
                return;
            }
            RenderTexture oldTarget = cam.targetTexture;
            cam.targetTexture = _texture;
            cam.Render();
            cam.targetTexture = oldTarget;
        }

        /// <summary>
        /// Two-pass blur of the texture, each iteration one texel wider than the last.
        /// </summary>
        public void Blur1()
        {
            if (_texture == null)
            {
                return;
            }
            float widthMod = 1.0f / (1 << downsample);
            for (int i = 0; i < blurIterations; i++)
            {
                float offset = blurSize * widthMod + i;
                _blurMaterial.SetVector("_Parameter", new Vector4(offset, -offset, 0f, 0f));
                Graphics.Blit(_texture, _swapTexture, _blurMaterial, 1);
                Graphics.Blit(_swapTexture, _texture, _blurMaterial, 2);
            }
            _texture.filterMode = FilterMode.Bilinear;
        }

        void ReleaseTextures()
        {
            if (_texture != null)
            {
                RenderTexture.ReleaseTemporary(_texture);
                _texture = null;
            }
            if (_swapTexture != null)
            {
                RenderTexture.ReleaseTemporary(_swapTexture);
                _swapTexture = null;
            }
        }

        void OnDestroy()
        {
            ReleaseTextures();
            if (_blurMaterial != null)
            {
                Destroy(_blurMaterial);
                _blurMaterial = null;
            }
        }
    }
}
