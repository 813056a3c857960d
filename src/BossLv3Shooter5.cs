/*
 * Boss shooter that fires a fixed, mirrored nine-bullet downward fan from the first shoot position
 * on every volley. Each bullet is a new instance under the enemy bullet root, increments
 * bulletIndex and passes through the updateNewBullet hook. The inherited pause check then runs
 * once, after all nine bullets exist.
 */
using UnityEngine;
/// <summary>
/// 最后BOSS射击器
/// </summary>
public class BossLv3Shooter5 : EnemyShooter
{
    /// <summary>
    /// 固定发射九枚子弹
    /// </summary>
    protected override void createBullets()
    {
        var shootPos = shootPostions[0];
        // Each pair mirrors about x. Outer pairs move more sideways and more slowly downward,
        // running from (±90, -300) to the centre bullet at (0, -420).
        CreateOneBullet(shootPos, new Vector2(-90, -300));
        CreateOneBullet(shootPos, new Vector2(90, -300));

        CreateOneBullet(shootPos, new Vector2(-70, -330));
        CreateOneBullet(shootPos, new Vector2(70, -330));

        CreateOneBullet(shootPos, new Vector2(-50, -360));
        CreateOneBullet(shootPos, new Vector2(50, -360));

        CreateOneBullet(shootPos, new Vector2(-30, -390));
        CreateOneBullet(shootPos, new Vector2(30, -390));

        CreateOneBullet(shootPos, new Vector2(0, -420));
        // bulletIndex has grown by nine at this point, so pauseInterval 9 pauses after every
        // volley and 18 pauses after every second volley.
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
