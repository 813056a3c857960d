/*
 * Player-side shooter that fires a three-bullet fan from its own transform position. It fires at
 * one third of the rate its power level gives. Each bullet comes from the object pool, or from a
 * new instance if the pool returns nothing, and is parented under the player bullet root before
 * LinerMove sets its velocity.
 */
using UnityEngine;

/// <summary>
/// 自动跟踪的敌机开枪器
/// </summary>
public class AutoFollowEnemyShooter : PlayerShooter
{

    protected override void createBullets()
    {
        for (int i = 0; i < 3; i++)
        {
            // For i = 0, 1, 2 the angles are -20, 0 and 20 degrees. Because x uses sine and y uses
            // cosine, 0 degrees points straight up, and -20 degrees gives a velocity of about
            // (-205, 564).
            float angle = 20 * i - 20;
            angle = Mathf.Deg2Rad * angle;
            float x = 600 * Mathf.Sin(angle);
            float y = 600 * Mathf.Cos(angle);
            Vector2 dir = new Vector2(x, y);

            GameObject bullet = GameObjectPool.current.GetObject(this.bulletPrefab);
            if (bullet == null)
            {
                Debug.LogError(this.bulletPrefab.name + "：Player子弹从缓存池获取失败，请检查缓存池是否对此对象有引用");
                bullet = Instantiate(this.bulletPrefab) as GameObject;
            }

            bullet.transform.parent = getBulletsParent();
            bullet.transform.position = this.transform.position;
            bullet.SetActive(true);
            bullet.GetComponent<LinerMove>().UpdateSpeed(dir);
            var bulletScript = bullet.GetComponent<Bullet>();
            if (bulletScript != null)
            {
                bulletScript.setShooter(this);
            }
            else
            {
                Debug.LogWarning("没有Bullet组件，无法设置Shooter");
            }
        }
    }

    protected override bool UpdateShootState(int powerClass)
    {
        bool isOk = base.UpdateShootState(powerClass);
        if (isOk)
        {
            // Each volley holds three bullets, so the base interval is tripled: 0.2 s becomes 0.6
            // s.
            shotInterval = shotInterval * 3;
            return true;
        }
        return false;
    }
}
