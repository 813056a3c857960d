/*
 * Boss that waits 2.5 s, then cycles forever through four shooter roots, enabling one at a time
 * with pauses between them. Only the second root changes the Spine animation.
 */
using UnityEngine;
using System.Collections;

using CalvaLor;
using WelviVio;
using Spine.Unity;

public class BossLv2: BossBase {
    public GameObject shooterRoot1;
    public GameObject shooterRoot2;
    public GameObject shooterRoot3;
    public GameObject shooterRoot4;
    protected override void Start () {
        base.Start ();
        StartCoroutine (Go ());
    }

    protected virtual IEnumerator Go () {
        yield return new WaitForSeconds (2.5f);
        // A pass lasts 4+2+2+1+4+1+4+1 = 19 s, and each root is switched off before the next is
        // enabled.
        while (true) {
            shooterRoot1.gameObject.SetActive (true);
            yield return new WaitForSeconds (4f);
            shooterRoot1.gameObject.SetActive (false);

            yield return new WaitForSeconds (2f);
            // Attack plays only while shooterRoot2 is active; standby is set back when that root
            // is switched off.
            spineAnim.AnimationName = "attack";
            shooterRoot2.gameObject.SetActive (true);
            yield return new WaitForSeconds (2f);
            spineAnim.AnimationName = "standby";
            shooterRoot2.gameObject.SetActive (false);


            yield return new WaitForSeconds (1f);
            shooterRoot3.gameObject.SetActive (true);
            yield return new WaitForSeconds (4f);
            shooterRoot3.gameObject.SetActive (false);


            yield return new WaitForSeconds (1f);
            shooterRoot4.gameObject.SetActive (true);
            yield return new WaitForSeconds (4f);
            shooterRoot4.gameObject.SetActive (false);
            yield return new WaitForSeconds (1f);
        }

    }

}
