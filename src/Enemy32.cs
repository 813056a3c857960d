/*
 * Runs an entrance loop in one coroutine. After a short random delay it waits until Update has
 * seen the world y below 1136. From then on, each cycle plays the TweenPosition for two seconds,
 * snaps to local (-80, 0, 0), spawns another subEnemy under subRoot and waits two more seconds.
 */
using UnityEngine;
using System.Collections;
using NTween;

public class Enemy32 : MonoBehaviour {
    public Transform	    subRoot;            // 生成机炮的根
    public GameObject	    subEnemy;           // 机甲身上的小炮

    private bool            isCanMove;          // 是否可以移动到可见处
    void Start() {
        StartCoroutine(DoProcess());
    }

    IEnumerator DoProcess() {
        // With int arguments Random.Range leaves out the maximum, so this delay is 0 or 1 second.
        yield return new WaitForSeconds(Random.Range(0, 2));              // 延迟,免得都同时进场,有点猥琐

        while (true) {
            
            if (!isCanMove) {
                yield return null;
                continue;
            }
        
            var anim = GetComponent<TweenPosition>();
            anim.enabled = true;
            anim.ResetToBeginning();
            anim.PlayForward();
            yield return new WaitForSeconds(2f);
            anim.enabled = false;

            transform.localPosition = new Vector3(-80.0f, 0, 0);


            // 生成身上的机炮
            GameObject sub = Instantiate(subEnemy) as GameObject;
            sub.transform.SetParent(subRoot, false);


            yield return new WaitForSeconds(2f);
        }
    }

    void Update() {
        if (transform.position.y < 1136f) {
            // Once set, the flag is never cleared, so after first reaching y 1136 the loop keeps
            // cycling every four seconds or so.
            isCanMove = true;
        }
    }
}
