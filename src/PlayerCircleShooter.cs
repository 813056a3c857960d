/*
 * Player shooter that fires an upward fan of onceBulletCount pooled bullets from every shoot
 * position. The fan's start angle and step are computed once in Start. The fire interval is
 * stretched by the fan size so that damage per second matches the power level.
 */
using UnityEngine;
/// <summary>
/// 玩家射击器
/// </summary>
public class PlayerCircleShooter : PlayerShooter
{

    //开始角度
    private float startAngle;
    //角度差值
    private float deltaAngle;

    //单次射击的子弹数量，只包含单个位置的
    public int onceBulletCount = 3;
    public float subBulletSpeed = 1000;
    //圆弧角度
    public float circleAngle = 30;

    protected override void Start()
    {
        base.Start();
        startAngle = 180 - circleAngle / 2;
        // The defaults give startAngle 165 and a step of 15, so the angles are 165, 180 and 195.
        // onceBulletCount must be above 1 for the step to be finite.
        deltaAngle = circleAngle / (onceBulletCount - 1);
    }

    protected override void createBullets()
    {
        foreach (var shootPos in shootPostions)
        {
            for (int i = 0; i < onceBulletCount; i++)
            {
                float angle = startAngle + deltaAngle * i;
                angle = Mathf.Deg2Rad * angle;
                float x = subBulletSpeed * Mathf.Sin(angle);
                // Negating y turns the downward-centred angles upward: at 180 degrees cos is -1,
                // which gives a velocity of (0, 1000).
                float y = subBulletSpeed * Mathf.Cos(angle) * -1;
                Vector2 dir = new Vector2(x, y);

                GameObject bullet = GameObjectPool.current.GetObject(this.bulletPrefab);
                if (bullet == null)
                {
                    Debug.LogError(this.bulletPrefab.name + "：Player子弹从缓存池获取失败，请检查缓存池是否对此对象有引用");
                    bullet = Instantiate(this.bulletPrefab) as GameObject;
                }

                bullet.transform.parent = getBulletsParent();
                bullet.transform.position = shootPos.position;
                bullet.SetActive(true);
                LinerMove linerMove = bullet.GetComponent<LinerMove>();
                if (linerMove == null)
                {
                    // LinerMove is added only if the pooled object lacks one.
                    linerMove = bullet.AddComponent<LinerMove>();
                }
                linerMove.UpdateSpeed(dir);
            }
        }
    }

    protected override bool UpdateShootState(int powerClass)
    {
        bool isOk = base.UpdateShootState(powerClass);
        if (isOk)
        {
            // The base interval assumes one bullet per position. With three bullets per position,
            // 0.1 s becomes 0.3 s, so damage per second stays the same.
            shotInterval = shotInterval * onceBulletCount;
            return true;
        }
        return false;
    }
}
