// Stand-in for NTween's TweenPosition: moves the Transform's local position from → to.
using UnityEngine;

namespace NTween
{
    public class TweenPosition : UITweener
    {
        public Vector3 from;
        public Vector3 to;
        protected override void Sample(float factor, bool isFinished) => transform.localPosition = Vector3.Lerp(from, to, factor);
    }
}
