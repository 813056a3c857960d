/*
 * Explosive player bullet: on a hit it spawns a blast effect and plays a sound. It then damages
 * every enemy under the enemy root within attackDistance of the hit point, with a pooled hit
 * effect on each.
 */
using System;
using UnityEngine;

public class DaoDanBullet : PlayerBullet
{
    public GameObject chongJiBoPrefab;
    FenLieBullet xx;
    /// <summary>
    /// Blast radius measured from the hit point.
    /// </summary>
    public float attackDistance = 100;

    protected override void OnHit(Collider2D target, Vector3 hitPos)
    {
        // The blast effect is a fresh instance placed at the bullet's position and rotation.
        GameObject chongJiBoIns = (GameObject)UnityEngine.Object.Instantiate(chongJiBoPrefab);
        chongJiBoIns.transform.SetParent(GameLogic.current.bombRoot);
        chongJiBoIns.transform.position = this.transform.position;
        chongJiBoIns.transform.rotation = this.transform.rotation;
        chongJiBoIns.SetActive(true);
        CalvaLor.TKAudioPlayManager.instance.Play("audio|big_bang", WelviVio.TKAudioPlayManagerType.ONCE);

        Transform enemyRoot = GameLogic.current.enemyRoot;
        //爆炸 打周围的敌人
        foreach (Transform child in enemyRoot)
        {
            Enemy[] enemyArr = child.GetComponentsInChildren<Enemy>();
            foreach (Enemy enemy in enemyArr)
            {
                // The comparison is strict: with attackDistance 100, an enemy 80 away is hit and
                // one exactly 100 away is not. This can include the collider that was struck.
                if (Vector3.Distance(enemy.transform.position, hitPos) < attackDistance)
                {
                    enemy.OnHit(power);
                    if (hitEffect != null)
                    {
                        GameObject hitEffectIns = GameObjectPool.current.GetObject(hitEffect);
                        hitEffectIns.transform.SetParent(GameLogic.current.bombRoot);
                        hitEffectIns.transform.position = enemy.transform.position;
                        hitEffectIns.transform.rotation = enemy.transform.rotation;
                        hitEffectIns.SetActive(true);
                    }
                }
            }
        }
    }
}
