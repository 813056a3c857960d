// 变形战机
using System.Collections;
using UnityEngine;


/// <summary>
/// A selection-screen plane that, while focused, keeps switching between its normal form and a
/// transformed form, each with its own shooter and animation.
/// </summary>
public class FighterPagePlayerTransformer : FighterPagePlayerSpine {
    public GameObject defaultShooterAfterTransform; // 变形之后的子弹
    private bool isInTransform;                     // 是否正在变形

    public override void OnFocusChange(bool focus) {
        base.OnFocusChange(focus);
        // The base focus handling runs first. Stopping coroutines afterwards ends any cycle still
        // running, so refocusing begins a fresh cycle from its first wait.
        StopAllCoroutines();

        if (focus) {
            StartCoroutine(Go());
        } else {
            skeletonGraphic.AnimationState.SetAnimation(0, "default_1", true);
        }
    }

    /// <summary>
    /// One cycle lasts 1.5 + 0.8 + 5 + 0.6 = 7.9 seconds. The transformed form fires for five
    /// seconds, and the normal form for the two waits around it.
    /// </summary>
    IEnumerator Go() {
        while (true) {
            yield return new WaitForSeconds(1.5f);
            transformBegin();
            yield return new WaitForSeconds(0.8f);
            transformFinished();
            yield return new WaitForSeconds(5f);
            restoreBegin();
            yield return new WaitForSeconds(0.6f);
            restoreFinished();
        }
    }

    private void transformBegin() {
        isInTransform = true;
        skeletonGraphic.AnimationState.SetAnimation(0, "change", false);
        StopShoot();
        tailRoot.gameObject.SetActive(false);
    }

    private void transformFinished() {
        isInTransform = false;

        skeletonGraphic.AnimationState.SetAnimation(0, "default_2", true);

        // playerClass here is the value loaded by the last StartShoot. SetParent keeps world
        // position, so localPosition is zeroed after it.
        GameObject defaultShooterAfterTransform = Instantiate(this.defaultShooterAfterTransform) as GameObject;
        defaultShooterAfterTransform.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        defaultShooterAfterTransform.transform.SetParent(shooterRoot);
        defaultShooterAfterTransform.transform.localPosition = Vector3.zero;
        defaultShooterAfterTransform.SetActive(true);
    }

    private void restoreBegin() {
        isInTransform = true;
        skeletonGraphic.AnimationState.SetAnimation(0, "back", false);
        StopShoot();
    }

    private void restoreFinished() {
        isInTransform = false;

        skeletonGraphic.AnimationState.SetAnimation(0, "default_1", true);

        // StartShoot reloads the class and spawns the default shooter again, and the tail flame
        // that transformBegin hid is shown again.
        StartShoot();
        tailRoot.gameObject.SetActive(true);
    }
}
