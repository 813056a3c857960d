/*
 * Scales and offsets a UI element under a perspective canvas camera so that its parent menu,
 * pushed to a depth, keeps its apparent size and position. Each LateUpdate, and once at Start
 * (also in the editor), it briefly reparents the menu to the root canvas, measures distances
 * there, sets the element's uniform scale and offset, and then puts the menu back. The element
 * must sit under a menu that itself has a RectTransform parent. Nothing happens without a root
 * canvas or when its camera is missing or orthographic.
 */
using UnityEngine;

namespace CalvaLor
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(RectTransform))]
    public class UIProjectFixer : MonoBehaviour
    {
        private Canvas _rootCanvas;
        public Canvas rootCanvas
        {
            get
            {
                if (!_rootCanvas)
                {
                    // The search starts from the parent, so a Canvas on this object itself is
                    // skipped; the result is cached while it exists.
                    _rootCanvas = transform.parent.GetComponentInParent<Canvas>();
                }
                return _rootCanvas;
            }
        }

        void Start()
        {
            LateUpdate();
        }

        void LateUpdate()
        {
            if (rootCanvas == null)
            {
                return;
            }

            Camera cam = rootCanvas.worldCamera;
            if (cam == null || cam.orthographic)
            {
                return;
            }

            RectTransform ui3d = transform as RectTransform;
            RectTransform menu = ui3d.parent as RectTransform;
            RectTransform menuRoot = menu.parent as RectTransform;

            // 以rootCanvas为父节点进行投射计算, 最后会还原menu的父节点
            menu.SetParent(rootCanvas.transform);
            Vector3 menuOriginPos = menu.localPosition;
            float z = ui3d.localPosition.z;
            // The menu is moved to the canvas centre at the element's depth, so the distance
            // measured below depends on that depth alone.
            menu.localPosition = new Vector3(0, 0, z);

            float menuDistance = Vector3.Distance(cam.transform.position, menu.position); // menu节点缩放中心的距离
            float rootDistance = Vector3.Distance(cam.transform.position, rootCanvas.transform.position); // 摄像机到Canvas的距离
            // Example: with the camera 1000 units from the canvas and the menu at 1500, the ratio
            // is 1.5, which offsets the shrinking caused by the extra distance.
            float scaleRatio = menuDistance / rootDistance;
            ui3d.localScale = new Vector3(scaleRatio, scaleRatio, scaleRatio);

            // 对节点进行缩放的偏移计算;
            // ui的锚点默认是(0.5,0.5),也就是缩放后且没有移动ui的话ui在视图中的中心位置依然不变
            ui3d.localPosition = new Vector3(menuOriginPos.x * scaleRatio - menuOriginPos.x, menuOriginPos.y * scaleRatio - menuOriginPos.y, z);

            menu.localPosition = menuOriginPos;

            // Both SetParent calls keep world position, so restoring the canvas-local position
            // first returns the menu exactly where it was.
            menu.SetParent(menuRoot);
        }
    }
}
