using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Moves the camera in front of a target for lifeTime seconds without turning it: the camera
    /// keeps its orientation and backs off along its own view axis. Then it goes back to where it
    /// was.
    /// </summary>
    public class TKCamTargetFocusNoDir : TKCameraController
    {
        float _lifeTime;
        float _secondSinceStarted;
        Vector3 _initialPostion;
        bool _activity;

        public override bool Activity
        {
            get { return _activity; }
        }

        void Update()
        {
            if (!_activity)
            {
                return;
            }

            _secondSinceStarted += Time.deltaTime;
            if (_secondSinceStarted > _lifeTime)
            {
                _activity = false;
                transform.position = _initialPostion;
            }
        }

        public void StartCameraFocus(TKCameraParams camParams, Transform target)
        {
            StartCameraFocus(target, camParams.distance, camParams.xAngle, camParams.yAngle, camParams.lifeTime);
        }

        /// <summary>
        /// The angles tilt the approach direction only; the camera's rotation is left as it is.
        /// </summary>
        public void StartCameraFocus(Transform target, float distance, float xAngle, float yAngle, float life)
        {
            _lifeTime = life;
            _secondSinceStarted = 0f;
            // A focus still running keeps the pose saved when it began.
            if (!_activity)
            {
                _initialPostion = transform.position;
            }
            _activity = true;
            if (!enabled)
            {
                enabled = true;
            }
            Vector3 back = Quaternion.Euler(xAngle, yAngle, 0f) * (transform.rotation * Vector3.back);
            transform.position = target.position + back * distance;
        }
    }
}
