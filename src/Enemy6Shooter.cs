/*
 * Enemy shooter that fires four new bullets from every shoot position, spread from slow-left to
 * fast-right.
 */
using UnityEngine;
/// <summary>
/// 第七关敌机
/// </summary>
public class Enemy6Shooter : EnemyShooter
{

    protected override void createBullets()
    {
        //发射固定方向
        foreach (var shootPos in shootPostions)
        {
            //发射多枚
            for (int i = 0; i < 4; i++)
            {
                GameObject bullet = Instantiate(this.bulletPrefab) as GameObject;
                bullet.transform.parent = getBulletsParent();
                bullet.transform.position = shootPos.position;
                var bulletScript = bullet.GetComponent<Bullet>();
                if (bulletScript != null)
                {
                    bulletScript.setShooter(this);
                }
                else
                {
                    Debug.LogWarning("没有Bullet组件，无法设置Shooter");
                }
                var linerMove = bullet.AddComponent<LinerMove>();
                // i = 0..3 gives (-210, -100), (-70, -160), (70, -220) and (210, -280), which are
                // sideways steps of 140 and downward steps of 60.
                linerMove.speed = new Vector2(-210 + i * 140, -100 - i * 60);
                bullet.SetActive(true);
            }
            // bulletIndex counts once per position, not once per bullet, so the pause check counts
            // positions fired.
            bulletIndex++;
        }
        createBulletsFinished();
    }
}
