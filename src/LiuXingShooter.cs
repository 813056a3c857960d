/*
 * Player shooter that fires three fast bullets in a narrow fan, all from the first shoot position.
 * It fires at one third of the rate the power level gives. The bullets are pooled, fall back to
 * new instances, and are parented under the player bullet root.
 */
using UnityEngine;
/// <summary>
/// 流星射击器
/// (三发子弹只有1根激光线额)
/// </summary>
public class LiuXingShooter : PlayerShooter
{
    //初始夹角
    public float angleRange = 10;

    protected override void createBullets()
    {
        for (int i = 0; i < 3; i++)
        {
            // The angles are -angleRange/2, 0 and +angleRange/2. With 10 this gives -5, 0 and 5
            // degrees, where 0 is straight up, so the middle bullet moves at (0, 1600).
            float angle = angleRange / 2 * i - angleRange / 2;
            angle = Mathf.Deg2Rad * angle;
            float x = 1600 * Mathf.Sin(angle);
            float y = 1600 * Mathf.Cos(angle);
            Vector2 dir = new Vector2(x, y);

            GameObject bullet = GameObjectPool.current.GetObject(this.bulletPrefab);
            if (bullet == null)
            {
                Debug.LogError(this.bulletPrefab.name + "：Player子弹从缓存池获取失败，请检查缓存池是否对此对象有引用");
                bullet = Instantiate(this.bulletPrefab) as GameObject;
            }

            bullet.transform.parent = getBulletsParent();
            // All three bullets start at shootPostions[0]. The other positions still count in the
            // base interval formula.
            bullet.transform.position = shootPostions[0].position;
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
            // Each volley holds three bullets, so the interval is tripled.
            shotInterval = shotInterval * 3;
            return true;
        }
        return false;
    }
}
