/*
 * Base class for enemy shooters. Their bullets go under the enemy bullet root, and firing pauses
 * after every pauseInterval counts of bulletIndex.
 */
using UnityEngine;
/// <summary>
/// 敌机射击器基类
/// </summary>
public class EnemyShooter : Shooter
{
    public float puaseTime;
    //发射多少枚战机暂停一段时间
    public float pauseInterval = -1;
    protected override Transform getBulletsParent()
    {
        return GameLogic.current.enemyBulletRoot;
    }

    protected override void createBulletsFinished()
    {
        //子弹生成完毕
        base.createBulletsFinished();
        //是否需要暂停发射
        if (pauseInterval > 0 && puaseTime > 0 && bulletIndex > 0 && bulletIndex % pauseInterval == 0)
        {
            pauseShoot(puaseTime);
        }
    }
}
