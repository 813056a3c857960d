/*
 * A spine-rendered selection plane. Awake fetches its SkeletonGraphic, and the gray or white tint
 * goes on that graphic instead of a SpriteRenderer.
 */
using UnityEngine;
using Spine.Unity;

public class FighterPagePlayerSpine : FighterPagePlayer {
    public SkeletonGraphic       skeletonGraphic;

    public void Awake() {
        skeletonGraphic = GetComponent<SkeletonGraphic>();
    }

    public override void SetToGray(bool gray) {
        if (gray) {
            skeletonGraphic.color = Color.gray;
        } else {
            skeletonGraphic.color = Color.white;
        }
    }
}
