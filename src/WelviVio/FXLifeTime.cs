using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// 特效生命周期: destroys its GameObject lifeTime seconds after it starts; the time may be set
    /// right after the object is made.
    /// </summary>
    public class FXLifeTime : MonoBehaviour
    {
        public float lifeTime = 1f;

        private float passTime;

        void Update()
        {
            passTime += Time.deltaTime;
            if (passTime >= lifeTime)
            {
                Destroy(gameObject);
            }
        }
    }
}
