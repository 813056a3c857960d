/*
 * Keeps a perspective camera placed so its view exactly frames a canvas. Every frame, also in the
 * editor, it backs the camera off along world Z from the canvas centre by the distance at which
 * half the field of view spans half the canvas height, and zeroes its local rotation. The canvas
 * comes from the field or, when that is empty at Start, from the nearest parent. Orthographic
 * cameras are left alone.
 */
using UnityEngine;

/// <summary>
/// UI 3D 透视基础类
/// </summary>
namespace CalvaLor
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class UICamera3D : MonoBehaviour {

        /// <summary>
        /// 画布，可选，没提供时获取GameObject的上层中含有的组件
        /// </summary>
        public Canvas canvas;

        /// <summary>
        /// 3D摄像机
        /// </summary>
        private Camera _camera3D;
        /// <summary>
        /// Fetched once and cached; RequireComponent keeps a Camera on this object.
        /// </summary>
        public Camera camera3D
        {
            get
            {
                if(_camera3D == null)
                {
                    _camera3D = GetComponent<Camera>();
                }
                return _camera3D;
            }
        }

        /// <summary>
        /// 计算摄像机距离
        /// </summary>
        /// <param name="canvas"></param>
        /// <param name="fieldOfView"></param>
        /// <returns></returns>
        public float calcuDistance(Canvas canvas, float fieldOfView)
        {
            // 获得画布的RectTransform转换对象
            RectTransform rectTransform = (RectTransform)canvas.transform;
            // Example: an overlay canvas with sizeDelta.y 1080 and scaleFactor 1 gives a half
            // height of 540; with a 60° view, 540 / tan(30°) ≈ 935.3. A canvas with a camera uses
            // that camera's orthographicSize, which is already a half height.
            float length = 0;
            // 判断画板是覆盖还是相机
            if(canvas.worldCamera == null)
            {
                // 覆盖，获得RectTransform转换对象的尺寸差量y轴，再用画板的画布比率，除于2
                length = rectTransform.sizeDelta.y * canvas.scaleFactor / 2;
            }
            else
            {
                // 相机，获得相机的摄像机尺寸
                length = canvas.worldCamera.orthographicSize;
            }
            // 获得视角的一半
            float halfOfView = fieldOfView / 2;
            // 返回摄像机距离
            return length / Mathf.Tan(halfOfView * Mathf.Deg2Rad);
        }

        /// <summary>
        /// 初始化时处理
        /// </summary>
        void Start()
        {
            // 判断画布是否为空
            if(canvas == null)
            {
                // 获得上层节点中的画布
                canvas = GetComponentInParent<Canvas>();
            }
        }

        /// <summary>
        /// The canvas is filled only at Start, so a canvas assigned or removed later is picked up
        /// only through the field.
        /// </summary>
        void Update()
        {
            // 非空判断
            if(canvas != null && camera3D != null && !camera3D.orthographic)
            {
                // 计算当前相机需要被推动的距离
                float distance = calcuDistance(canvas, camera3D.fieldOfView);
                // Placement follows world Z only, so the view frames the canvas only when the
                // canvas faces along world Z.
                transform.position = canvas.transform.position - Vector3.forward * distance;
                transform.localEulerAngles = Vector3.zero;
            }
        }
    }
}
