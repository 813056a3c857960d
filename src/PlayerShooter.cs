/*
 * Base class for player shooters. It maps a power class to a damage-per-second target from
 * SumPowerList and derives the fire interval from that target. Its bullets go under the player
 * bullet root.
 */
using UnityEngine;

/// <summary>
/// 玩家射击器
/// </summary>
public class PlayerShooter : Shooter
{
    //计算初始化用的
    public SumPowerList sumPowerList;
    //每秒击中总数用的
    public int curPower;
    private int curPowerClass = 1;

    /// <summary>
    /// 如果0，即说明是没有开放的战机，默认用第一级的数据计算
    /// </summary>
    /// <param name="value"></param>
    public void SetPowerClass(int value)
    {
        if (value == 0)
        {
            Debug.Log("PlayerShooter:未解锁的战机，展示1级的状态");
            value = 1;
        }
        curPowerClass = value;
        UpdateShootState(curPowerClass);
    }

    /// <summary>
    /// 更新属性
    /// </summary>
    /// <param name="powerClass"></param>
    /// <returns>更新是否成功</returns>
    protected virtual bool UpdateShootState(int powerClass)
    {
        // Classes above 5 are rejected and leave shotInterval unchanged. Class n reads value[n -
        // 1].
        if (powerClass > 5)
        {
            Debug.Log("战机等级错误：" + powerClass);
            return false;
        }
        int power = bulletPrefab.GetComponent<Bullet>().power;
        //防止以后等级换的位置，都是以单价索引为准的
        this.curPower = sumPowerList.value[powerClass - 1];
        // The interval equals power × positions / curPower. For example, bullet power 10, two
        // positions and curPower 100 give 0.2 s, which is 100 damage per second.
        shotInterval = 1.0f / (curPower / (power * shootPostions.Count * 1.0f));
        return true;
    }

    protected override Transform getBulletsParent()
    {
        return GameLogic.current.playerBulletsRoot;
    }
}
