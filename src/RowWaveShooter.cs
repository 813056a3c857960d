/*
 * Player shooter that fires one wide fan of pooled bullets from its own position. The power class
 * sets both the bullet count and the fan width. The fire interval is stretched by the count.
 */
using UnityEngine;

/// <summary>
/// 行波射击器 智慧光芒
/// 形状如扇形 
/// </summary>
public class RowWaveShooter : PlayerShooter
{
    //数量
    public int onceMaxBulletCount = 21;
    //角度
    public float maxAngle = 90;

    protected override void createBullets()
    {
        //从左至右辐射式生成
        for (int i = 0; i < onceMaxBulletCount; i++)
        {
            // Bullets are evenly spaced from -maxAngle/2 to +maxAngle/2, where 0 is straight up.
            // With 21 bullets over 90 degrees, the step is 4.5, running from -45 to 45.
            float angle = maxAngle / (onceMaxBulletCount - 1) * i - maxAngle / 2;
            angle = Mathf.Deg2Rad * angle;
            float x = 800f * Mathf.Sin(angle);
            float y = 800f * Mathf.Cos(angle);
            Vector2 dir = new Vector2(x, y);

            GameObject bullet = GameObjectPool.current.GetObject(this.bulletPrefab);
            if (bullet == null)
            {
                Debug.LogError(this.bulletPrefab.name + "：Player子弹从缓存池获取失败，请检查缓存池是否对此对象有引用");
                bullet = Instantiate(this.bulletPrefab) as GameObject;
            }

            bullet.transform.parent = getBulletsParent();
            // The fan starts at this shooter's transform, not at shootPostions.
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
            //计算火力增长系数 powerClass * 0.12 + 0.4
            float powerScale = powerClass * 0.12f + 0.4f;
            //子弹数量
            onceMaxBulletCount = (int)(onceMaxBulletCount * powerScale);
            maxAngle = maxAngle * powerScale;
            // The interval is multiplied by the new count so that one whole fan carries the damage
            // the base interval gave one bullet per shoot position.
            shotInterval = shotInterval * onceMaxBulletCount;
            return true;
        }
        return false;
    }
}
