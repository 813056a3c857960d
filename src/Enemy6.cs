/*
 * Flies in on LinerMove until its world y drops below 750. It then stops for twelve seconds and
 * runs the attack loop. After that it resumes moving with the shooter root off.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class Enemy6 : Enemy {
    public SkeletonAnimation	spineAnim;          // 动画
    public GameObject			shooterRoot;        // 子弹,默认不存在

    private bool				ispausedMove;       // 是否处理暂停状态
    private Coroutine			curCoroutine;       // 当前协成

    protected virtual IEnumerator Go() {
        // Each cycle is 0.15 + 0.15 + 4.7 = 5 seconds. Within the twelve-second pause, attacks
        // start at 0, 5 and 10 seconds. shooterRoot stays active between cycles until
        // continueMove.
        while (true) {
            // 攻击
            spineAnim.AnimationName = "action";
            yield return new WaitForSeconds(0.15f);

            // 到该时间,开始发射子弹
            shooterRoot.SetActive(true);
            yield return new WaitForSeconds(0.15f);
            
            // 恢复
            spineAnim.AnimationName = "default";
            yield return new WaitForSeconds(4.7f);
        }
    }

    // 如果到屏幕上某个坐标了,那么执行任务
    private void Update() {
        if (transform.position.y < 750f && !ispausedMove) {
            pauseMove();
            curCoroutine = StartCoroutine(Go()); 
        }
    }

    private void pauseMove() {
        var linerMove = GetComponent<LinerMove>();
        linerMove.enabled = false;
        ispausedMove = true;
        // ispausedMove is never cleared, so this stop-and-attack phase happens only once per
        // enemy.
        Invoke("continueMove", 12f);
    }

    private void continueMove() {
        var linerMove = GetComponent<LinerMove>();
        linerMove.enabled = true;
        shooterRoot.SetActive(false);
        spineAnim.AnimationName = "default";
        StopCoroutine(curCoroutine);
    }
}
