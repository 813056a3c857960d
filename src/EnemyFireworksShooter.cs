/*
 * Enemy shooter that bursts an evenly spaced full ring of new bullets from every shoot position.
 * It counts each volley once toward the pause check.
 */
using UnityEngine;
/// <summary>
/// 除以了第6关的敌机射击器
/// </summary>
public class EnemyFireworksShooter : EnemyShooter
{
    public int onceBulletCount = 5;
    public float subBulletSpeed = 500;
    protected override void createBullets()
    {
        foreach (var shootPos in shootPostions)
        {
            //每个射击位置的子弹
            for (int i = 0; i < onceBulletCount; i++)
            {
                // Spacing is 360/n degrees, starting at 0, which is straight up. With n = 5 the
                // angles are 0, 72, 144, 216 and 288, and the first bullet moves at (0, 500).
                float angle = 360.0f / onceBulletCount * i;
                angle = Mathf.Deg2Rad * angle;
                float x = subBulletSpeed * Mathf.Sin(angle);
                float y = subBulletSpeed * Mathf.Cos(angle);
                Vector2 dir = new Vector2(x, y);

                GameObject bullet = Instantiate(bulletPrefab) as GameObject;
                bullet.transform.parent = getBulletsParent();
                bullet.transform.position = shootPos.position;
                bullet.SetActive(true);
                bullet.AddComponent<LinerMove>();
                bullet.GetComponent<LinerMove>().UpdateSpeed(dir);
            }
        }
        bulletIndex++;
        createBulletsFinished();
    }
}
