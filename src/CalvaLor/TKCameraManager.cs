/*
 * Service that owns the scene camera rig and switches which controller component drives it.
 * InitSceneCamera must run first. It records the camera, takes the camera's parent as the holder
 * of all controller components, ensures a base TKCameraController there, and points both pop
 * managers' blur at the camera. Focus requests disable the current controller, get or add a focus
 * controller on the same parent, start it and raise the enter event. LateUpdate notices when a
 * focus controller is no longer active, raises the exit event and returns control to the base
 * controller.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;

namespace CalvaLor
{
    public class TKCameraManager : ServiceBehaviour, IService
    {
        TKCameraController _currentCamCtrl;
        Camera _uiCamera;
        Transform _camCtrlTrans;
        System.Action _camMovingEvt;
        System.Action _camMovingEixtEvt;

        /// <summary>
        /// Pending delayed focus from the TKCameraParams overload. While it is unfinished, further
        /// requests through that overload are refused.
        /// </summary>
        UnityCoroutine _delayCoro;

        public TKCameraController CameraController
        {
            get
            {
                return _currentCamCtrl;
            }
        }

        public Camera UICamera
        {
            get
            {
                return _uiCamera;
            }
            set
            {
                _uiCamera = value;
            }
        }

        public event System.Action CamEnterMovingEvt
        {
            add
            {
                _camMovingEvt += value;
            }
            remove
            {
                _camMovingEvt -= value;
            }
        }

        public event System.Action CamExitMovingEvt
        {
            add
            {
                _camMovingEixtEvt += value;
            }
            remove
            {
                _camMovingEixtEvt -= value;
            }
        }

        /// <summary>
        /// Looks for a component whose type is exactly T; if several match, the last one wins.
        /// Asking for TKCameraController therefore skips subclasses such as TKCameraTargetFocus,
        /// even though GetComponents returns them. One is added when none exists, and the result is
        /// null until InitSceneCamera has set the holder.
        /// </summary>
        private T GetCameraController<T>() where T : TKCameraController
        {
            T cameraCtrl = null;

            if (_camCtrlTrans != null)
            {
                var ctrls = _camCtrlTrans.GetComponents<T>();
                for (int i = 0; i < ctrls.Length; i++)
                {
                    if(ctrls[i].GetType() == typeof(T))
                    {
                        cameraCtrl = ctrls[i];
                    }
                }

                if (cameraCtrl == null)
                {
                    cameraCtrl = _camCtrlTrans.gameObject.AddComponent<T>();
                }
            }
            return cameraCtrl;
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// When the active focus controller finishes, it is disabled and the exit event fires once,
        /// then the plain base controller takes over again, enabled; the base controller itself is
        /// never taken for a finished focus, so the check does not fire again each frame.
        /// </summary>
        public void LateUpdate()
        {
            if (_currentCamCtrl != null && _currentCamCtrl.Activity == false && _currentCamCtrl.GetType() != typeof(TKCameraController))
            {
                _currentCamCtrl.enabled = false;
                if (_camMovingEixtEvt != null)
                {
                    _camMovingEixtEvt();
                }

                _currentCamCtrl = GetCameraController<TKCameraController>();
                _currentCamCtrl.enabled = true;
            }
        }

        /// <summary>
        /// Registers this instance with Services so other code can reach it, then finishes at once.
        /// </summary>
        protected override System.Collections.IEnumerator BindService()
        {
            Services.AddService<TKCameraManager>(this);
            yield break;
        }

        /// <summary>
        /// camParent must contain a Camera whose parent transform holds the controllers. An
        /// existing TKCameraController there is reused, and UICamera is set to this scene camera.
        /// </summary>
        public void InitSceneCamera(GameObject camParent)
        {
            Camera cam = camParent.GetComponentInChildren<Camera>();
            _uiCamera = cam;
            _camCtrlTrans = cam.transform.parent;

            Diagnostic.Assert(cam != null, "can not find scene camera");

            _currentCamCtrl = cam.transform.parent.gameObject.GetComponent<TKCameraController>();
            if (_currentCamCtrl == null)
            {
                _currentCamCtrl = cam.transform.parent.gameObject.AddComponent<TKCameraController>();
            }

            var popMgr = SystemManager.getInstance().PopManager;
            if (popMgr.blur != null)
            {
                popMgr.blur.targetCameraObj = cam.gameObject;
            }

            // The cast throws if the current stage is not a BaseStage.
            var stagePopManager = ((BaseStage)SystemManager.getInstance().GetStage()).PopMgr;
            if (stagePopManager.blur != null)
            {
                stagePopManager.blur.targetCameraObj = cam.gameObject;
            }
        }

        /// <summary>
        /// Starts a focus at once with the fixed values 0.15, 0.3 and 1 after the distance. Unlike
        /// the TKCameraParams overload, it has no delay and does not refuse while another focus is
        /// active.
        /// </summary>
        public void CameraFocusTarget(Transform target, float distance)
        {
            if (_currentCamCtrl != null)
            {
                _currentCamCtrl.enabled = false;
            }

            var ctrl = GetCameraController<TKCamTargetFocusNoDir>();
            ctrl.StartCameraFocus(target, distance, 0.15f, 0.3f, 1f);
            _currentCamCtrl = ctrl;
            ctrl.enabled = true;

            if(_camMovingEvt != null)
            {
                _camMovingEvt();
            }
        }

        public void CameraFocusTarget(TKCameraParams camParams, Transform target)
        {
            // && binds before ||, so the request is refused when the current controller reports
            // Activity or a delayed focus is still pending.
            if(_currentCamCtrl != null && _currentCamCtrl.Activity || (_delayCoro != null && !_delayCoro.IsFinished))
            {
                Diagnostic.Error("has camera controller acitivty");
                return;
            }

            _delayCoro = UnityCoroutine.StartCoroutine(this, DlayFocusTarget(camParams, target));
        }

        /// <summary>
        /// Enabling is left to the chosen controller; TKCameraTargetFocus turns itself on in
        /// OnStarted. An unlisted camCtrl value leaves no current controller and the old one
        /// disabled, so LateUpdate does nothing until the next focus.
        /// </summary>
        void DoCameraFocusTarget(TKCameraParams camParams, Transform target)
        {
            if (_currentCamCtrl != null)
            {
                _currentCamCtrl.enabled = false;
            }

            TKCameraController ctrl = null;
            switch (camParams.camCtrl)
            {
                case ECameraCtrlType.ECam_FocusNoDir:
                    var ctrlNoDir = GetCameraController<TKCamTargetFocusNoDir>();
                    ctrlNoDir.StartCameraFocus(camParams, target);
                    ctrl = ctrlNoDir;
                    break;
                case ECameraCtrlType.ECam_Focus:
                    var ctrlTarget = GetCameraController<TKCameraTargetFocus>();
                    ctrlTarget.StartCameraFocus(camParams, target);
                    ctrl = ctrlTarget;
                    break;
            }
            _currentCamCtrl = ctrl;

            if (_camMovingEvt != null)
            {
                _camMovingEvt();
            }
        }

        /// <summary>
        /// Waits camParams.delay seconds before focusing. _delayCoro stays unfinished during the
        /// wait, which is what blocks a second request.
        /// </summary>
        System.Collections.IEnumerator DlayFocusTarget(TKCameraParams camParams, Transform target)
        {
            yield return UnityCoroutine.WaitForSeconds(camParams.delay);
            DoCameraFocusTarget(camParams, target);
        }
    }
}
