using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// The plain camera controller on the scene camera's parent: it holds the camera still. Focus
    /// controllers derive from it and report Activity while they move the camera.
    /// </summary>
    public class TKCameraController : TKBehaviour
    {
        [SerializeField]
        protected TKCameraParams cameraCtrlParams;

        Camera _cam;

        public virtual bool Activity
        {
            get { return false; }
        }

        /// <summary>
        /// The camera under this controller's object.
        /// </summary>
        public Camera Cam
        {
            get
            {
                if (_cam == null)
                {
                    _cam = GetComponentInChildren<Camera>(true);
                }
                return _cam;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
        }
    }
}
