/*
 * Boss shooter that fires two mirrored pairs of fast, diagonal, downward bullets from the first
 * shoot position. Each bullet is a new instance under the enemy bullet root.
 */
using UnityEngine;
/// <summary>
/// 第六关BOSS射击器
/// </summary>
public class BossLv5Shooter10 : EnemyShooter
{
    /// <summary>
    /// 固定发射四枚子弹
    /// </summary>
    protected override void createBullets()
    {
        var shootPos = shootPostions[0];
        CreateOneBullet(shootPos, new Vector2(-850, -600));
        CreateOneBullet(shootPos, new Vector2(850, -600));

        CreateOneBullet(shootPos, new Vector2(-700, -800));
        CreateOneBullet(shootPos, new Vector2(700, -800));

        // Each volley adds four to bulletIndex, so pauseInterval 8 pauses after every second
        // volley.
        createBulletsFinished();
    }

    private void CreateOneBullet(Transform shootPos, Vector2 moveVector)
    {
        GameObject bullet = Instantiate(this.bulletPrefab) as GameObject;
        bullet.transform.parent = getBulletsParent();
        bullet.transform.position = shootPos.position;
        Bullet bulletScript = bullet.GetComponent<Bullet>();
        if (bulletScript != null)
        {
            bulletScript.setShooter(this);
        }
        bullet.GetComponent<LinerMove>().UpdateSpeed(moveVector);
        bullet.SetActive(true);
        bulletIndex++;
        updateNewBullet(bullet);
    }
}
