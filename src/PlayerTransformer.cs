/*
 * Makes the player plane swap its default weapon on a fixed cycle. After 10 s it plays "change",
 * removes the default shooter, and 0.8 s later mounts the after-transform shooter. After 20 s more
 * it plays "back" and 0.6 s later restores a shooter from defaultShooterPrefab, then repeats.
 * During both changeovers isInTransform makes the plane ignore triggers, and drop shooters pause
 * for 1 s. The cycle restarts on each enable and stops on disable, which also clears the default
 * shooter root.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BaaBaaPlane;
using Spine.Unity;

/// <summary>
/// 角色子弹状态变形器
/// </summary>
public class PlayerTransformer : Player
{
    public SkeletonAnimation spineAnim;
    public GameObject defaultShooterAfterTransform;

    bool isInTransform = false;
    Coroutine goCoroutine;

    protected override void OnEnable()
    {
        base.OnEnable();
        // Any earlier cycle is stopped first, so repeated enables never leave two cycles running
        // at once.
        if (goCoroutine != null)
            StopCoroutine(goCoroutine);
        goCoroutine = StartCoroutine(Go());
    }
    protected override void OnDisable()
    {
        base.OnDisable();
        if (goCoroutine != null)
            StopCoroutine(goCoroutine);
        GameUtil.DestroyChildren(this.shooterRootDefault);
    }

    IEnumerator Go()
    {
        // The plane always comes back in its untransformed form, with a fresh default shooter, so
        // a re-enable starts the cycle from the start. The shooter is made a frame later, once the
        // activation is over, as the hierarchy cannot change while it runs; on the first enable
        // Start has made it by then.
        yield return null;
        if (this.defaultShooter == null)
            restoreFinished();
        while (true)
        {
            yield return new WaitForSeconds(10f);
            transformBegin();
            yield return new WaitForSeconds(0.8f);
            transformFinished();

            yield return new WaitForSeconds(20f);
            restoreBegin();
            yield return new WaitForSeconds(.6f);
            restoreFinished();
        }
    }

    void transformBegin()
    {
        // isInTransform covers only the changeover, so triggers are ignored for 0.8 s here and for
        // 0.6 s on restore.
        isInTransform = true;
        this.spineAnim.loop = false;
        this.spineAnim.AnimationName = "change";
        GameUtil.DestroyChildren(this.shooterRootDefault);
        // The 1 s pause outlasts either changeover, so drop shooters also stay silent until the
        // new default shooter is in place.
        pauseDropShooter(1f);
    }
    void transformFinished()
    {
        isInTransform = false;
        this.spineAnim.loop = true;
        this.spineAnim.AnimationName = "default_2";
        // The new shooter takes the player's current power class, is parented under the default
        // root at its origin, and is activated only after that.
        this.defaultShooter = GameObject.Instantiate(defaultShooterAfterTransform);
        this.defaultShooter.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        this.defaultShooter.transform.SetParent(this.shooterRootDefault);
        this.defaultShooter.transform.localPosition = Vector3.zero;
        this.defaultShooter.SetActive(true);
    }

    void restoreBegin()
    {
        isInTransform = true;
        this.spineAnim.loop = false;
        this.spineAnim.AnimationName = "back";
        GameUtil.DestroyChildren(this.shooterRootDefault);
        pauseDropShooter(1f);
    }
    void restoreFinished()
    {
        isInTransform = false;
        this.spineAnim.loop = true;
        this.spineAnim.AnimationName = "default_1";
        this.defaultShooter = GameObject.Instantiate(defaultShooterPrefab);
        this.defaultShooter.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        this.defaultShooter.transform.SetParent(this.shooterRootDefault);
        this.defaultShooter.transform.localPosition = Vector3.zero;
        this.defaultShooter.SetActive(true);
    }

    //掉落武器暂停射击
    void pauseDropShooter(float time)
    {
        // Only direct children of the drop root are checked, and children without a PlayerShooter
        // are skipped.
        for (int i = 0; i < this.shooterRootDrop.childCount; i++)
        {
            PlayerShooter shooter = this.shooterRootDrop.GetChild(i).GetComponent<PlayerShooter>();
            if (shooter != null)
                shooter.pauseShoot(time);
        }
    }

    //变形过程中不受道具影响
    public override void OnTriggerEnter2D(Collider2D c)
    {
        // The whole base trigger handling is skipped during a changeover, not only item pickups.
        if (this.isInTransform)
            return;

        base.OnTriggerEnter2D(c);
    }

    protected override void GetDropShooter(GameObject shooterPrefab)
    {
        // Existing drop shooters are removed before the new one is added, so a new pickup replaces
        // the old weapon rather than stacking with it.
        GameUtil.DestroyChildren(this.shooterRootDrop);
        GameObject dropShooter = GameObject.Instantiate(shooterPrefab);
        dropShooter.GetComponent<PlayerShooter>().SetPowerClass(playerClass);
        dropShooter.transform.SetParent(this.shooterRootDrop);
        dropShooter.transform.localPosition = Vector3.zero;
        dropShooter.SetActive(true);
    }
}
