/*
 * Displays a sprite as a tooltip beside a screen point on a camera-rendered canvas. Init caches
 * the parent canvas's plane distance and camera, plus this object's Image and RectTransform, and
 * then deactivates the object. SetTooltip sets the sprite at native size, stores the point, anchor
 * and offsets, and calls UpdateScreenSpaceTransform. That method converts the point into the
 * parent's local space, shifts it toward the anchor side and activates the object. HideTooltip
 * only deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
namespace FennoDor.UIBase
{
    [RequireComponent(typeof(Image))]
    public class ImageTips : MonoBehaviour
    {
        private Image _uiImage;
        
        private RectTransform _rectTransform;

        private float YShift;

        private float xShift;

        private float _distanceCanvasPlane;
        private Camera _guiCamera;
        private Vector2 _canvasLowerLeft;
        private Vector2 _canvasUpperRight;
        
        private Vector3 _mousePosition;

        private TipsAnchor _tipsAnchor;

        private bool _init;
        
        public void Awake()
        {
            Init();
        }

        /// <summary>
        /// The _init guard means a manual call before Awake and Awake itself do the setup only
        /// once. A Canvas must exist among the parents. The default shifts of 64 set here are
        /// overwritten by SetTooltip.
        /// </summary>
        public void Init()
        {
            if (_init)
            {
                return;
            }

            _init = true;
            Canvas mainCanvas = GetComponentInParent<Canvas>();
            _distanceCanvasPlane = mainCanvas.planeDistance;
            
            var mainRect = mainCanvas.GetComponent<RectTransform>();
            
            _canvasLowerLeft = -mainCanvas.pixelRect.max * 0.5f; 
            _canvasUpperRight = mainCanvas.pixelRect.max * 0.5f;

            _guiCamera = mainCanvas.worldCamera;
            
            _rectTransform = GetComponent<RectTransform>();
            _uiImage = GetComponent<Image>();

            xShift = 64;
            YShift = 64;
            gameObject.SetActive(false);
        }

        public void SetTooltip(Sprite image, Vector3 pointerPos, TipsAnchor anchor = TipsAnchor.AutoAnchor,float offsetX = 64,float offsetY = 64)
        {
            _mousePosition = pointerPos;
            _uiImage.sprite = image;
            // Native size makes sizeDelta match the sprite, and the placement below uses sizeDelta
            // for its half-width and half-height offsets.
            _uiImage.SetNativeSize();
            _tipsAnchor = anchor;
            xShift = offsetX;
            YShift = offsetY;
            UpdateScreenSpaceTransform();
        }

        public void HideTooltip()
        {
            gameObject.SetActive(false);
        }
        
        public void UpdateScreenSpaceTransform()
        {
           
            //由屏幕坐标获取UI Canvas(Camera_Render下)的坐标
            Vector3 viewportPosition = _guiCamera.ScreenToViewportPoint(_mousePosition);  //转化成UV坐标
            // ViewportToWorldPoint treats z as the distance from the camera, so the point lands on
            // the canvas plane before it is converted to the parent's local space.
            viewportPosition.z = _distanceCanvasPlane;
            var pos =_guiCamera.ViewportToWorldPoint(viewportPosition);
            //获取相对父节点的坐标
            Vector3 canvasPos = _rectTransform.parent.InverseTransformPoint(pos);
            var _width = _rectTransform.sizeDelta[0];
            var _height = _rectTransform.sizeDelta[1];
            float widthScale = 1;
            float heightScale = 1;
            // Each anchor picks a direction of -1, 0 or 1 on each axis. AutoAnchor and any
            // unlisted value keep the initial 1, 1, which places the image up and to the right.
            switch (_tipsAnchor)
            {
                case TipsAnchor.UpperLeft:
                    widthScale = -1;
                    heightScale = 1;
                    break;
                case TipsAnchor.UpperCenter:
                    widthScale = 0;
                    heightScale = 1;
                    break;
                case TipsAnchor.UpperRight:
                  
                    widthScale = 1;
                    heightScale = 1;
                    break;
                case TipsAnchor.MiddleLeft:
                 
                    widthScale = -1;
                    heightScale = 0;
                    break;
                case TipsAnchor.MiddleRight:
                  
                    widthScale = 1;
                    heightScale = 0;
                    break;
                case TipsAnchor.LowerLeft:
                 
                    widthScale = -1;
                    heightScale = -1;
                    break;
                case TipsAnchor.LowerCenter:
                  
                    widthScale = 0;
                    heightScale = -1;
                    break;
                case TipsAnchor.LowerRight:
                  
                    widthScale = 1;
                    heightScale = -1;
                    break;
                case TipsAnchor.Center:
                    widthScale = 0;
                    heightScale = 0;
                    break;
                default:
                    break;
            }
            // The position moves by half the image size plus the shift along each chosen
            // direction; with a centred pivot, the image edge then sits the shift away from the
            // pointer. Example: UpperRight, size 200 by 100, shifts 64 and canvasPos (10, 20) give
            // x = 10 + 100 + 64 = 174 and y = 20 + 50 + 64 = 134.
            Vector3 uiPos = new Vector3(canvasPos.x + widthScale * _width * 0.5f + widthScale * xShift, canvasPos.y + heightScale * _height * 0.5f + heightScale * YShift, canvasPos.z);
            transform.localPosition = uiPos;
            gameObject.SetActive(true);
        }

        public static ImageTips CreateImageTips(Transform parent)
        {
            GameObject imgTipsGo = new GameObject();
            // Passing false for worldPositionStays keeps local values, and the Canvas found in
            // Init is the one above parent.
            imgTipsGo.transform.SetParent(parent, false);

            imgTipsGo.transform.localPosition = Vector3.zero;
            
            // The Image is added first so the RequireComponent on ImageTips is already met.
            // Because the new object is active, the ImageTips Awake runs inside AddComponent,
            // which calls Init and hides the object.
            imgTipsGo.AddComponent<Image>();
            
            ImageTips statTips = imgTipsGo.AddComponent<ImageTips>();
            return statTips;
        }
    }
}
