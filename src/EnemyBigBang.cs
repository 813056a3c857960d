/*
 * When the base death succeeds, spawns a shockwave under bombRoot with this enemy's position and
 * rotation and plays a one-shot sound. It then calls GoDie on every other Enemy under enemyRoot
 * closer than destroyDistance, and destroys every enemy bullet in that same radius.
 */
using UnityEngine;


public class EnemyBigBang : Enemy {
    public GameObject	chongJiBoPrefab;                            // 冲击波预设
    public float		destroyDistance = 200.0f;                   // 销毁对象的距离

    public override bool GoDie() {
        if (base.GoDie()) {
        
            // 生成冲击波
            GameObject chongJiBo = Instantiate(chongJiBoPrefab) as GameObject;
            chongJiBo.transform.SetParent(GameLogic.current.bombRoot);
            chongJiBo.transform.position = transform.position;
            chongJiBo.transform.rotation = transform.rotation;
            chongJiBo.SetActive(true);

            // 播放音乐
            CalvaLor.TKAudioPlayManager.instance.Play("audio|big_bang", WelviVio.TKAudioPlayManagerType.ONCE, false);


            // 清除所有敌机
            var enemyRoot = GameLogic.current.enemyRoot;
            foreach (Transform child in enemyRoot) {
                // Skipping itself keeps this loop from calling its own GoDie again. A nearby
                // EnemyBigBang hit here runs its own blast through its GoDie override. The test is
                // strictly less than, so an enemy exactly 200 away survives.
                if (child.gameObject != this.gameObject && Vector3.Distance(child.position, gameObject.transform.position) < destroyDistance) {
                    var e = child.GetComponent<Enemy>();
                    if (e != null) {
                        e.GoDie();
                    }
                }
            }

            // 清除所有敌机的子弹
            var enemyBulletRoot = GameLogic.current.enemyBulletRoot;
            foreach (Transform child in enemyBulletRoot) {
                if (Vector3.Distance(child.position, gameObject.transform.position) < destroyDistance) {
                    Destroy(child.gameObject);
                }
            }

            return true;
        }
        return false;
    }
}
