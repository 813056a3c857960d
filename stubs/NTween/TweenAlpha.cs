// Stand-in for NTween's TweenAlpha: fades the object's CanvasGroup, else its UI Graphic, else its SpriteRenderer, from → to.
using UnityEngine;
using UnityEngine.UI;

namespace NTween
{
    public class TweenAlpha : UITweener
    {
        [Range(0f, 1f)] public float from = 1f;
        [Range(0f, 1f)] public float to = 1f;

        protected override void Sample(float factor, bool isFinished)
        {
            float a = Mathf.Lerp(from, to, factor);
            var group = GetComponent<CanvasGroup>();
            if (group != null) { group.alpha = a; return; }
            var graphic = GetComponent<Graphic>();
            if (graphic != null) { var c = graphic.color; c.a = a; graphic.color = c; return; }
            var sprite = GetComponent<SpriteRenderer>();
            if (sprite != null) { var c = sprite.color; c.a = a; sprite.color = c; }
        }
    }
}
