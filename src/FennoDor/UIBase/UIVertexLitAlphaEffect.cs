/*
 * Fades the Image material's _Color alpha from zero up to mainColorTo / 255 over time seconds,
 * starting again on each enable.
 */
using UnityEngine;

namespace FennoDor.UIBase
{
    public class UIVertexLitAlphaEffect:MonoBehaviour
    {
        private Material material;

        private Color _color;
        public int mainColorTo;

        private float colorNormalization;
        private float startTime;

        public float time = 0.5f;
        void OnEnable()
        {
            startTime = 0;

            material = GetComponent<UnityEngine.UI.Image>().material;
            _color = material.GetColor("_Color");
            colorNormalization = mainColorTo / 255f;
 
        }
        void Start()
        {
 
        }
 
        void LateUpdate()
        {
            if (null != material)
            {
                startTime += Time.deltaTime;
                // Alpha grows linearly and is capped at the target: with mainColorTo 128 and time
                // 0.5, alpha is about 0.25 after 0.25 seconds.
                _color.a = (startTime / time) * colorNormalization;
                if (_color.a > colorNormalization)
                    _color.a = colorNormalization;
                material.SetColor("_Color", _color);
            }
        }

        void Destroy()
        {
 
        }
    }
}
