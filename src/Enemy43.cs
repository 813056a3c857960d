/*
 * Keeps this enemy wandering forever. Every half second it removes all MoveBase movers and adds a
 * RandLinerMove with a random offset range. The range is -200 to 200 on x and -300 to 100 on y,
 * narrowed near the screen's side and top edges.
 */
using UnityEngine;
using System.Collections;
using NTween;

public class Enemy43 : Enemy {
    protected override void Start() {
        base.Start();

        StartCoroutine(Go());
    }

    IEnumerator Go() {
        while (true) {
            removeAllMove();

        	// 分三个分区域移动，上的超出边界运动幅度小点，中的可以动的范围大一些，下的灵活下
            // 左右做了压缩，上下尽可能大一些
            var xMin = -200;
            // Example: at world x 40, xMin becomes 50 against xMax 200, so the next hop goes
            // right. Above y 960, yMax becomes -50, so it goes down.
            if (transform.position.x < 80) {
                xMin = 50;
            }
            var xMax = 200;
            if (transform.position.x > 640 - 80) {
                xMax = -50;
            }
            var yMin = -300;
            var yMax = 100;
            if (transform.position.y > 960) {
                yMax = -50;
            }


            var randLinerMove = gameObject.AddComponent<RandLinerMove>();
            randLinerMove.autoRotate = false;
            randLinerMove.min = new Vector2(xMin, yMin);            // 左右移动范围
            randLinerMove.max = new Vector2(xMax, yMax);            // 上下移动范围
	        yield return new WaitForSeconds(0.5f);			        // 变化方向的事件
        }
    }

    private void removeAllMove() {
        var moveList = gameObject.GetComponents<MoveBase>();
        for (int i = moveList.Length - 1; i >= 0; i--) {
            var item = moveList[i];
            Destroy(item);
        }
    }
}
