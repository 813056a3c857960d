/*
 * Enemy shooter that fires a downward arc of evenly spaced bullets from every shoot position. The
 * arc's start and step are computed once in Start. bulletIndex counts each volley once.
 */
using UnityEngine;
/// <summary>
/// （普遍）敌机射击器
/// </summary>
public class EnemyCircleShooter : EnemyShooter
{
    //开始角度
    private float startAngle;
    //角度差值
    private float deltaAngle;

    //单次射击的子弹数量，只包含单个位置的
    public int onceBulletCount = 5;
    public float subBulletSpeed = 500;
    //圆弧角度
    public float circleAngle = 120;

    protected override void Start()
    {
        base.Start();
        //开枪口固定朝下
        startAngle = 180 - circleAngle / 2;
        // With the defaults, startAngle is 120 and the step is 120 / 4 = 30, giving angles 120 to
        // 240 centred on 180, which is straight down at (0, -500). onceBulletCount must be above 1
        // for the step to be finite.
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

        // bulletIndex grows once per volley, whatever the bullet count.
        bulletIndex++;
        createBulletsFinished();
    }
}
