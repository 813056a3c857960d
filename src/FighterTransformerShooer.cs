/*
 * Player shooter that spawns one bullet per shoot position, as the base shooter does, except that
 * the second position uses a second prefab.
 */
using CalvaLor;
using UnityEngine;
/// <summary>
/// 变身动画战机射击器
/// </summary>
public class FighterTransformerShooer : PlayerShooter{

    public GameObject bulletPrefab2;
    protected override void createBullets()
    {
        //只生成两枚子弹，多余的代码就是防止shootPostions不是两个
        for (int i = 0; i < shootPostions.Count; i++)
        {
            var shootPos = shootPostions[i];
            // Index 1 uses bulletPrefab2, and every other index, including any extra positions,
            // uses bulletPrefab.
            GameObject prefab = bulletPrefab;
            if (i == 1)
            {
                prefab = this.bulletPrefab2;
            }
            GameObject bullet = GameObjectPool.current.GetObject(prefab);
            if (bullet == null)
            {
                // A pool miss falls back to a new instance without logging.
                bullet = Instantiate(prefab) as GameObject;
            }
            if (isAsBulletParent)
            {
                // With isAsBulletParent the bullet follows its muzzle; otherwise it stays under
                // the player bullet root.
                bullet.transform.parent = shootPos;
            }
            else
            {
                bullet.transform.parent = getBulletsParent();
            }
            bullet.transform.position = shootPos.position;
            var bulletScript = bullet.GetComponent<Bullet>();
            if (bulletScript != null)
            {
                bulletScript.setShooter(this);
            }
            bullet.SetActive(true);
            bulletIndex++;
            updateNewBullet(bullet);

        }
        createBulletsFinished();
    }
}
