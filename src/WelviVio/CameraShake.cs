/*
 * A transform's local position is jittered around its rest position for as long as a countdown
 * stays positive. Setting Shake starts the countdown and enables the component. Each Update
 * applies a random offset within shakeAmount and subtracts unscaled time times decreaseFactor.
 * Once the countdown runs out, the component restores the position and disables itself; disabling
 * also restores it.
 */
using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// 相机震动
    /// </summary>
    public class CameraShake : MonoBehaviour
    {
        /// <summary>
        /// 自己的tran
        /// </summary>
        public Transform camTransform;

        public float shake = 0f;

        /// <summary>
        /// 是否开启2d 模式
        /// </summary>
        public bool isUseFor2D = false;

        /// <summary>
        /// Recorded in OnEnable and SetTarget; every offset is applied around this rest position,
        /// and every reset returns to it.
        /// </summary>
        Vector3 originalPos;

        public float shakeAmount = 0.2f;

        /// <summary>
        /// 衰减
        /// </summary>
        public float decreaseFactor = 1.0f;

        /// <summary>
        /// Enabling a disabled component runs OnEnable, which records the rest position; during a
        /// running shake, the earlier rest position is kept.
        /// </summary>
        public float Shake
        {
            set
            {
                this.shake = value;
                this.enabled = true;
            }
        }

        void Awake()
        {
            if (camTransform == null)
            {
                camTransform = GetComponent(typeof(Transform)) as Transform;
            }
        }

        public void SetTarget(Transform target)
        {
            camTransform = target;
            if (camTransform != null)
            {
                originalPos = camTransform.localPosition;
            }
        }

        void OnEnable()
        {
            if (camTransform != null)
            {
                originalPos = camTransform.localPosition;
            }
        }


        void OnDisable()
        {
            if (camTransform != null)
            {
                camTransform.localPosition = originalPos;
            }
        }

        void Update()
        {
            if (camTransform == null)
            {
                return;
            }

            // Example: Shake 0.1 with decreaseFactor 1 lasts about 0.1 real seconds, and unscaled
            // time keeps it running even when timeScale is 0.
            if (shake > 0)
            {
                if (isUseFor2D)
                {
                    // In 2D mode the offset changes only x and y, so the camera's depth stays
                    // fixed.
                    Vector3 temp = Random.insideUnitSphere * shakeAmount;
                    camTransform.localPosition = new Vector3(originalPos.x + temp.x, originalPos.y + temp.y, originalPos.z);
                }

                else
                    camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

                //震动逐渐衰减
                shake -= Time.unscaledDeltaTime * decreaseFactor;
            }
            else
            {
                shake = 0.0f;
                camTransform.localPosition = originalPos;
                this.enabled = false;
            }
        }

        /// <summary>
        /// All three levels use the same 0.1 countdown and differ only in shakeAmount; any other
        /// value changes nothing.
        /// </summary>
        public void SetShake(ShakeAmplitude amplitude)
        {
            if (amplitude == ShakeAmplitude.Slight)
            {
                Shake = 0.1f;
                shakeAmount = 0.1f;
                decreaseFactor = 1.0f;
            }
            else if (amplitude == ShakeAmplitude.Middle)
            {
                Shake = 0.1f;
                shakeAmount = 0.2f;
                decreaseFactor = 1.0f;
            }
            else if (amplitude == ShakeAmplitude.High)
            {
                Shake = 0.1f;
                shakeAmount = 0.3f;
                decreaseFactor = 1.0f;
            }
        }
    }
}
