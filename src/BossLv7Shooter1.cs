/*
 * Keeps the inherited one-bullet-per-position spawning and only randomises each new bullet's
 * sideways speed, biasing it toward the far side of the screen.
 */
using UnityEngine;
/// <summary>
/// 第八关BOSS开枪器
/// </summary>
public class BossLv7Shooter1 : EnemyShooter
{
    /// <summary>
    /// 位置不变时，变换的是x方向速度
    /// </summary>
    /// <param name="aBullet"></param>
    protected override void updateNewBullet(GameObject aBullet)
    {
        Vector3 speed = new Vector3(0, -200);
        //左边发射
        if (gameObject.transform.position.x < 320)
        {
            // Integer Random.Range excludes its max, so on the left half of the 640-wide area x
            // runs from -50 to 359; the right half mirrors this.
            speed.x = Random.Range(-50, 360);
        }
        else
        {
            speed.x = Random.Range(-360, 50);
        }
        LinerMove linerMove = aBullet.GetComponent<LinerMove>();
        if (linerMove == null)
        {
            linerMove = aBullet.AddComponent<LinerMove>();
        }
        linerMove.UpdateSpeed(speed);
    }
}
