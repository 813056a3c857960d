/*
 * An enemy that turns on an effect three seconds after Start, waits another 1.5 seconds, then
 * spawns three copies of subEnemyPrefab. They appear at its left point, its own position and its
 * right point, under the shared enemy root. It then destroys itself with DestroyObject rather than
 * GoDie, so no score or drops come from this removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Enemy10 : Enemy
{
    public GameObject effectRoot;
    public GameObject subEnemyPrefab;
    public Transform leftSubPos;
    public Transform rightSubPos;

    protected override void Start()
    {
        base.Start();
        StartCoroutine(Go());
    }
    protected virtual IEnumerator Go()
    {
        yield return new WaitForSeconds(3f);
        // 开启特效
        effectRoot.SetActive(true);
        yield return new WaitForSeconds(1.5f);

        // 生成3个小怪
        var subEnemy1 = Instantiate(subEnemyPrefab);
        // Kept inactive while position and parent are set, so the copy becomes active at its final
        // place.
        subEnemy1.SetActive(false);
        subEnemy1.transform.position = leftSubPos.position;
        subEnemy1.transform.parent = GameLogic.current.enemyRoot;
        subEnemy1.SetActive(true);

        var subEnemy2 = Instantiate(subEnemyPrefab);
        subEnemy2.SetActive(false);
        subEnemy2.transform.position = gameObject.transform.position;
        subEnemy2.transform.parent = GameLogic.current.enemyRoot;
        subEnemy2.SetActive(true);

        var subEnemy3 = Instantiate(subEnemyPrefab);
        subEnemy3.SetActive(false);
        subEnemy3.transform.position = rightSubPos.position;
        subEnemy3.transform.parent = GameLogic.current.enemyRoot;
        subEnemy3.SetActive(true);

        //销毁自己
        DestroyObject(gameObject);
        yield break;
    }
}
