/*
 * Player weapon that is a continuous laser instead of bullets. Shoot only plays the loop sound and
 * ends, and pausing switches the laser off and back on. The power class sets the laser's damage
 * per collision tick and scales the beam widths and arc limits.
 */
using System.Collections;
using System.Collections.Generic;
using CalvaLor;
using WelviVio;
using TwoDLaserPack;
using UnityEngine;

public class PlayerShooterLaser : PlayerShooter
{
    //激光发射器
    public LineBasedLaser lineBasedLaser;
    public LineRenderer mainRenderer;
    public LineRenderer arcRenderer;

    /// <summary>
    /// 播放激光音效
    /// </summary>
    protected override IEnumerator Shoot()
    {
        //音效
        TKAudioPlayManager.instance.Play("audio|laser_loop", TKAudioPlayManagerType.ONCE, false, null);
        yield break;
    }

    /// <summary>
    /// This replaces the base isPause flag with switching the laser itself. Cancelling first means
    /// only the latest pause schedules the resume.
    /// </summary>
    public override void pauseShoot(float time)
    {
        lineBasedLaser.SetLaserState(false);
        CancelInvoke("pauseFinished");
        Invoke("pauseFinished",time);
    }

    protected override void pauseFinished()
    {
        lineBasedLaser.SetLaserState(true);
    }

    protected override bool UpdateShootState(int powerClass)
    {
        //激光的计算不一样
        //检查powerClass值的范围 1 <= powerClass <= 5
        if(1 > powerClass || powerClass > 5)
        {
            Debug.LogError("战机等级错误：" + powerClass);
            return false;
        }
        this.curPower = sumPowerList.value[powerClass - 1];
        //根据火力最终等级等级 重置敌人显示的火力伤害值
        lineBasedLaser.power = (int)(curPower / (1f / lineBasedLaser.collisionTriggerInterval));

        // Class 1 gives a scale of 0.6 and class 5 gives 1.0. The current widths and arc limits
        // are multiplied by this scale.
        float scale = (powerClass + 5) / 10f;
        mainRenderer.startWidth = mainRenderer.startWidth * scale;
        mainRenderer.endWidth = mainRenderer.endWidth * scale;
        arcRenderer.startWidth = arcRenderer.startWidth * scale;
        arcRenderer.endWidth = arcRenderer.endWidth * scale;
        lineBasedLaser.laserArcMaxYDown = lineBasedLaser.laserArcMaxYDown * scale;
        lineBasedLaser.laserArcMaxYUp = lineBasedLaser.laserArcMaxYUp * scale;
        return true;
    }
}
