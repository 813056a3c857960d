/*
 * One plane of a left and right pair. After delayTimeGo it takes twenty random hops, each half a
 * second apart. Each hop replaces all MoveBase movers with a fresh RandLinerMove whose range is
 * clamped near the screen edges. The left plane then makes both planes tween toward their shared
 * midpoint. A second later, each plane cuts its shooters' interval to a third if their common
 * parent holds exactly two children.
 */
using UnityEngine;
using System.Collections;

public class Enemy38 : Enemy {
    public bool				isLeft;                         // 该飞机在左侧还是右侧
    public Enemy38			theOtherOne;                    // 如果是左边的飞机,那么另外一个飞机就是右边的这个
    public float			delayTimeGo = 2.0f;             // 延迟多少秒后飞到出现位置,因为敌机同时进入出现位置,看起来有点猥琐和无聊

    protected override void Start() {
        base.Start();
        StartCoroutine(Go());           
    }

    IEnumerator Go() {
        yield return new WaitForSeconds(delayTimeGo);

        // The range is an offset from the current spot. Example: at world x 50 (below 80), xMin
        // becomes 10 while xMax stays 100, so the hop can only go right. Above y 960, yMax becomes
        // -10, so the hop can only go down.
        for (int i = 0; i < 20; i++) {
            removeAllMove();

            // 分三个分区域移动，上的超出边界运动幅度小点，中的可以动的范围大一些，下的灵活下
            // 左右做了压缩，上下尽可能大一些
            // 上方的飞机
            int xMin = -100;
            if (transform.position.x < 80) {
                xMin = 10;
            }
            int xMax = 100;
            if (transform.position.x > 640 - 80) {
                xMax = -10;
            }
            int yMin = -150;
            if (transform.position.y < 568) {
                yMin = 10;
            }
            int yMax = 50;
            if (transform.position.y > 960) {
                yMax = -10;
            }


            RandLinerMove randLinerMove = gameObject.AddComponent<RandLinerMove>();
            randLinerMove.autoRotate = false;
            randLinerMove.min = new Vector2(xMin, yMin);            // 左右移动范围
            randLinerMove.max = new Vector2(xMax, yMax);            // 上下移动范围
            yield return new WaitForSeconds(0.5f);			        // 变化方向的事件
        }

        // Only the left plane starts the merge. doMerge reads theOtherOne, so the right plane
        // needs its own theOtherOne set too.
        if (isLeft && theOtherOne != null) {                        // 如果左边或者右边的飞机都有了,那么就融合
            theOtherOne.doMerge();                                  // 合并
            doMerge();                                              // 合并
        }
    }

    private void removeAllMove() {
        // The component list is taken before the new RandLinerMove is added, so only older movers
        // are destroyed.
        var moveList = gameObject.GetComponents<MoveBase>();
        for (int i = moveList.Length - 1; i >= 0; i--) {
            var item = moveList[i];
            Destroy(item);
        }
    }

    public void doMerge() {
        StopAllCoroutines();

        // 先删除所有移动脚本
        removeAllMove();

        // 计算中间位置
        var pos = transform.localPosition + theOtherOne.transform.localPosition;
        // Example: local positions (100, 500) and (300, 500) give a midpoint of (200, 500). The
        // left plane aims for (160, 500) and the right for (240, 500), leaving them 80 apart.
        var midPos = pos / 2;

        // 动画效果移动到中心位置
        var tp = gameObject.AddComponent<NTween.TweenPosition>();
        tp.from = transform.localPosition;
        if (isLeft) {
            tp.to = new Vector3(midPos.x - 40, midPos.y, midPos.z);
        } else {
            tp.to = new Vector3(midPos.x + 40, midPos.y, midPos.z);
        }
        tp.duration = 0.5f;
        tp.ignoreTimeScale = transform;
        Invoke("checkMerge", 1.0f);
    }

    private void checkMerge() {
        // Each plane runs this check on itself, so with both still under the parent each one's
        // shooters fire three times as often.
        if (transform.parent.childCount == 2) {
            var shooterList = gameObject.GetComponentsInChildren<EnemyShooter>();
            for (int i = 0; i < shooterList.Length; i++) {
                // 合并后,子弹间隔时间变短了
                var shooter = shooterList[i];
                shooter.shotInterval = shooter.shotInterval / 3.0f;
            }
        }
    }
    
    public override bool GoDie() {
        if (base.GoDie()) {

            // 删除子节点根
            if (transform.parent.childCount != 2) {
                Destroy(transform.parent.gameObject);
            }
            return true;
        }
        return false;
    }
}
