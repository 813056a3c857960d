/*
 * Boss that waits 2.5 s, then loops through five shooter roots, switching its LinerMoveRangeX
 * movement on and off. Movement stops while the attack and beginning animations play with
 * shooterRoot3 and shooterRoot5, and resumes with standby afterwards.
 */
using UnityEngine;
using System.Collections;

using CalvaLor;
using WelviVio;
using Spine.Unity;

public class BossLv3 : BossBase
{
    public GameObject shooterRoot1;
    public GameObject shooterRoot2;
    public GameObject shooterRoot3;
    public GameObject shooterRoot4;
    public GameObject shooterRoot5;
    LinerMoveRangeX linerMoveRangeX;
    public GameObject attackTips;
    protected override void Start()
    {
        base.Start();
        StartCoroutine(Go());
        // The lookup runs after StartCoroutine, which still works because the coroutine stops at
        // its 2.5 s wait before touching linerMoveRangeX; the component must be on this object.
        linerMoveRangeX = GetComponent<LinerMoveRangeX>();
    }

    protected virtual IEnumerator Go()
    {
        yield return new WaitForSeconds(2.5f);
        // One pass takes 5.5+1+3+1+3.75+1+2+4.799+4 = 26.049 s.
        while (true)
        {
            linerMoveRangeX.enabled = true;
            shooterRoot1.SetActive(true);
            yield return new WaitForSeconds(5.5f);
            shooterRoot1.SetActive(false);

            // attackTips is visible for the 1 s gap between shooterRoot1 and shooterRoot2.
            attackTips.gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            attackTips.gameObject.SetActive(false);

            shooterRoot2.SetActive(true);
            yield return new WaitForSeconds(3f);
            shooterRoot2.SetActive(false);

            yield return new WaitForSeconds(1f);
            linerMoveRangeX.enabled = false;
            spineAnim.AnimationName = "attack"; 
            shooterRoot3.SetActive(true);
            // The sound plays once per pass, when shooterRoot3 starts.
            TKAudioPlayManager.instance.Play("audio|boss_lv3_entry", WelviVio.TKAudioPlayManagerType.ONCE);
            yield return new WaitForSeconds(3.75f);
            shooterRoot3.SetActive(false);

            shooterRoot4.SetActive(true);
            yield return new WaitForSeconds(1f);
            shooterRoot4.SetActive(false);

            linerMoveRangeX.enabled = true;
            spineAnim.AnimationName = "standby"; 

            yield return new WaitForSeconds(2f);


            // The boss stands still for the 4.799 s that shooterRoot5 is active.
            linerMoveRangeX.enabled = false;
            spineAnim.AnimationName = "beginning";
            shooterRoot5.SetActive(true);
            yield return new WaitForSeconds(4.799f);
            shooterRoot5.SetActive(false);

            linerMoveRangeX.enabled = true;
            spineAnim.AnimationName = "standby"; 
            yield return new WaitForSeconds(4f);
        }
    }
}
