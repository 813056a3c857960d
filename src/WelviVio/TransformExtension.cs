/*
 * Stretches a RectTransform to fill its parent: corner anchors, zero offsets, unit scale and zero
 * local position.
 */
using System;
using UnityEngine;

namespace WelviVio
{
    public static class TransformExtension
    {
        public static void AnchorToCorners(this RectTransform transform)
        {
            if (transform == null)
            {
                throw new System.ArgumentNullException("transform");
            }
            // A parentless transform is left untouched; null throws, and under Unity's equality so
            // does a destroyed object.
            if (transform.parent == null)
            {
                return;
            }

            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
            var parent = transform.parent.GetComponent<RectTransform>();

            Vector2 newAnchorsMin = new Vector2(0, 0);
            Vector2 newAnchorsMax = new Vector2(1, 1);

            transform.anchorMin = newAnchorsMin;
            transform.anchorMax = newAnchorsMax;
            transform.offsetMax = new Vector2(0.0f, 0.0f);
            transform.offsetMin = new Vector2(0.0f, 0.0f);
        }
    }
}
