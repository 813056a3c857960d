/*
 * On top of the spine plane's focus handling, loops the "animation" clip while focused and plays
 * it once when unfocused, after stopping any running coroutines.
 */
using UnityEngine;
using BaaBaaPlane;
using Spine.Unity;

public class FighterPagePlayerLight : FighterPagePlayerSpine {
    public override void OnFocusChange(bool focus) {
        base.OnFocusChange(focus);
        StopAllCoroutines();
        if (focus) {
            skeletonGraphic.AnimationState.SetAnimation(0, "animation", true);
        } else {
            skeletonGraphic.AnimationState.SetAnimation(0, "animation", false);
        }
    }
}
