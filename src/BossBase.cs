/*
 * Boss enemy base that records its start time, and when a death succeeds it shakes the camera,
 * passes the level, updates unlock progress and stores how long the fight took.
 */
using UnityEngine;

using Spine.Unity;

using BaaBaaPlane;

public class BossBase : Enemy {
    public SkeletonAnimation spineAnim;
    public int bossIndex;
    float startTime;

    protected override void Start () {
        base.Start ();
        startTime = Time.time;
    }

    public override bool GoDie()
    {
        if (base.GoDie())
        {
            GameLogic.current.ShakeCamera(2, 15);
            GameLogic.current.levelMgr.OnLevelPassed();

            int maxUnlockCurIndex = UserDataMgr.Instance.GetCurUnlockLevelIndex();
            // The unlock index only moves forward: with bossIndex 2, temp is 3, so a stored 1
            // becomes 3 but a stored 4 stays.
            int temp = bossIndex + 1;
            if (maxUnlockCurIndex < temp)
            {
                UserDataMgr.Instance.UpdateCurUnlockLevelIndex(temp);
            }
           
            UserDataMgr.Instance.curBossPassTime = Time.time - startTime;
            return true;
        }
        else return false;
    }

}
