namespace UnityEngine.UI.Extensions
{
    /// <summary>
    /// A text tooltip placed beside a screen point, pushed away from it by half its size plus an
    /// offset in the direction of the anchor. It stays hidden until SetTooltip; with autoClose it
    /// hides itself after AutoCloseTime seconds.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ToolTip : MonoBehaviour
    {
        public float AutoCloseTime = 2f;

        private Text _text;
        private RectTransform _rectTransform;
        private Camera _guiCamera;
        private bool _autoClose;
        private float _closeTime;
        private bool _init;

        public void Awake()
        {
            Init();
        }

        public void Init()
        {
            // The guard lets SetTooltip and Awake both call it without repeating the setup.
            if (_init)
            {
                return;
            }
            _init = true;
            _rectTransform = GetComponent<RectTransform>();
            _text = GetComponentInChildren<Text>(true);
            Canvas canvas = GetComponentInParent<Canvas>();
            if (canvas != null && canvas.renderMode != RenderMode.ScreenSpaceOverlay)
            {
                _guiCamera = canvas.worldCamera;
            }
            gameObject.SetActive(false);
        }

        public void SetTooltip(string text, Vector3 pointerPos, TipsAnchor anchor, bool autoClose, float offsetX, float offsetY, bool refreshCanvasesBeforeGetSize = false)
        {
            Init();
            _text.text = text;
            if (refreshCanvasesBeforeGetSize)
            {
                Canvas.ForceUpdateCanvases();
            }
            // -1 left or below, 0 centred, 1 right or above; AutoAnchor keeps upper right.
            float widthScale = 1;
            float heightScale = 1;
            switch (anchor)
            {
                case TipsAnchor.UpperLeft: widthScale = -1; break;
                case TipsAnchor.UpperCenter: widthScale = 0; break;
                case TipsAnchor.MiddleLeft: widthScale = -1; heightScale = 0; break;
                case TipsAnchor.MiddleRight: heightScale = 0; break;
                case TipsAnchor.LowerLeft: widthScale = -1; heightScale = -1; break;
                case TipsAnchor.LowerCenter: widthScale = 0; heightScale = -1; break;
                case TipsAnchor.LowerRight: heightScale = -1; break;
                case TipsAnchor.Center:
                case TipsAnchor.MiddleCenter: widthScale = 0; heightScale = 0; break;
            }
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform)_rectTransform.parent, pointerPos, _guiCamera, out local);
            Vector2 size = _rectTransform.sizeDelta;
            transform.localPosition = new Vector3(local.x + widthScale * (size.x * 0.5f + offsetX), local.y + heightScale * (size.y * 0.5f + offsetY), 0);
            _autoClose = autoClose;
            _closeTime = Time.unscaledTime + AutoCloseTime;
            gameObject.SetActive(true);
        }

        public void HideTooltip()
        {
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (_autoClose && Time.unscaledTime >= _closeTime)
            {
                HideTooltip();
            }
        }
    }
}
