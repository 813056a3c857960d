// Stand-in for NTween's TweenScale: scales the Transform's local scale from → to.
using UnityEngine;

namespace NTween
{
    public class TweenScale : UITweener
    {
        public Vector3 from = Vector3.one;
        public Vector3 to = Vector3.one;
        protected override void Sample(float factor, bool isFinished) => transform.localScale = Vector3.Lerp(from, to, factor);
    }
}
