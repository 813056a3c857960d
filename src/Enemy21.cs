/*
 * When the base death succeeds, the light under lightRoot is switched off and the whole object is
 * destroyed. Otherwise nothing changes.
 */
using UnityEngine;

public class Enemy21 : Enemy {
    public Transform	lightRoot;                                      // light转动用

    public override bool GoDie() {
        if (base.GoDie()) {
            lightRoot.gameObject.SetActive(false);                      // 爆炸的时候,不让light转动
            DestroyObject(gameObject);
            return true;
        }
        return false;
    }
}
