using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// 相机朝向
    /// </summary>
    [ExecuteInEditMode]
    public class CameraLookAt : MonoBehaviour
    {
        /// <summary>
        /// 缓存自身
        /// </summary>
        Transform _tran;

        /// <summary>
        /// 与目标(lookAt)距离
        /// </summary>
        public float _distance;

        /// <summary>
        /// 绕Y轴指定的角度
        /// </summary>
        public float _angleY;

        /// <summary>
        /// 绕X轴制定的角度
        /// </summary>
        public float _angleX;

        public Transform LookAt;

        // Use this for initialization
        protected void Start()
        {
            _tran = this.gameObject.transform;
        }

        public void Update()
        {
            if (LookAt == null)
                return;

            //using quaternion
            Quaternion rotation = Quaternion.AngleAxis(_angleY, Vector3.up) * Quaternion.AngleAxis(_angleX, Vector3.right);
            // The camera sits _distance behind the target along the rotated back axis and faces
            // it. Angles of 0 put it on -Z looking +Z; a positive _angleX raises it to look down.
            _tran.position = LookAt.position + rotation * Vector3.back * _distance;
            _tran.rotation = rotation;
        }
    }
}
