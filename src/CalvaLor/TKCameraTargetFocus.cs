/*
 * Camera controller that moves the rig to a fixed pose around a target, holds it for a set
 * lifetime, then snaps back. Update counts time only while active. OnEnded clears Activity, which
 * TKCameraManager reads to hand control back to the base controller.
 */
using UnityEngine;

namespace CalvaLor
{
    public class TKCameraTargetFocus : TKCameraController
    {
        float _lifeTime;
        float _distanceTarget;
        float _xAngle;
        float _yAngle;
        float _secondSinceStarted;

        public Transform FocusTransform;

        Vector3 _initialPostion;
        Quaternion _initalRot;
        Vector3 _targetPostion;
        bool _activity;

        static Vector3 _targetOffset = Vector3.up;

        public Transform FocusTarget { get; set; }

        public override bool Activity
        {
            get
            {
                return _activity;
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        /// <summary>
        /// Lets a component configured in the editor with FocusTransform and cameraCtrlParams start
        /// its focus without a call from the manager.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            if (FocusTransform != null && cameraCtrlParams != null)
            {
                StartCameraFocus(cameraCtrlParams, FocusTransform);
            }
        }

        void Update()
        {
            if (!_activity)
            {
                return;
            }

            _secondSinceStarted += Time.deltaTime;
            // Ends on the first frame in which the summed frame times exceed lifeTime; a life of 1
            // ends just after one second. After that, Update returns early.
            if (_secondSinceStarted > _lifeTime)
            {
                OnEnded();
            }
        }

        public void StartCameraFocus(TKCameraParams camParams, Transform target)
        {
            // Disabling first means OnStarted re-enables the component, so every new focus goes
            // through a disable and enable cycle.
            enabled = false;
            FocusTarget = target;
            StartCameraFocus(FocusTarget, camParams.distance, camParams.xAngle, camParams.yAngle, camParams.lifeTime);
        }

        public void StartCameraFocus(Transform target, float distance, float xAngle, float yAngle, float life)
        {
            FocusTarget = target;
            _lifeTime = life;
            _distanceTarget = distance;
            _xAngle = xAngle;
            _yAngle = yAngle;
            _secondSinceStarted = 0f;
            OnStarted();
        }

        /// <summary>
        /// The pose is saved before the move, unless a focus is still running, so OnEnded returns
        /// the camera to where it was when the first of them began.
        /// </summary>
        void OnStarted()
        {
            if (!_activity)
            {
                _initialPostion = transform.position;
                _initalRot = transform.rotation;
            }
            _activity = true;
            if (!enabled)
            {
                enabled = true;
            }

            // With both angles at 0, focusRot equals the target's rotation. The camera then sits
            // distance units along the target's forward, one unit up, and faces back toward the
            // point one unit above the target.
            Quaternion focusRot = FocusTarget.rotation * Quaternion.Euler(_xAngle, _yAngle, 0f);
            transform.rotation = Quaternion.LookRotation(focusRot * Vector3.back);
            transform.position = FocusTarget.position + _targetOffset + focusRot * Vector3.forward * _distanceTarget;
        }

        void OnEnded()
        {
            _activity = false;
            transform.position = _initialPostion;
            transform.rotation = _initalRot;
        }
    }
}
