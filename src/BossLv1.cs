/*
 * Boss whose coroutine waits 2.5 s, then loops forever through one attack cycle. The first shooter
 * fires under a looping fight animation, then a one-shot attack animation runs with the second
 * shooter while two sub objects are spawned under subRoot.
 */
using UnityEngine;
using System.Collections;

using CalvaLor;
using WelviVio;
using Spine.Unity;

public class BossLv1: BossBase {
    public ExternalPrefab shooter1;
    public ExternalPrefab shooter2;
    public GameObject subPrefab1;
    public GameObject subPrefab2;

    public Transform subRoot;

    protected override void Start () {
        base.Start ();
        StartCoroutine (Go ());
    }

    protected virtual IEnumerator Go () {
        yield return new WaitForSeconds (2.5f);
        // One pass takes 3.5+0.5+0.78+0.5+1+4.5+1 = 11.78 s.
        while (true) {
            spineAnim.loop = true;
            spineAnim.AnimationName="fight_1";
            shooter1.gameObject.SetActive (true);

            yield return new WaitForSeconds (3.5f);
            shooter1.gameObject.SetActive (false);
            spineAnim.AnimationName="comeout";
            yield return new WaitForSeconds(0.5f);
            // Looping is turned off so re_fight_2 plays once; the next pass turns it back on
            // before fight_1.
            spineAnim.loop = false;
            spineAnim.AnimationName="re_fight_2";
            yield return new WaitForSeconds(0.78f);
            shooter2.gameObject.SetActive (true);
            yield return new WaitForSeconds (0.5f);
            // Each pass adds two more sub objects one second apart, and nothing here removes them.
            GameObject sub1 = GameObject.Instantiate (subPrefab1);
            sub1.transform.SetParent (subRoot);
            yield return new WaitForSeconds (1f);
            GameObject sub2 = GameObject.Instantiate (subPrefab2);
            sub2.transform.SetParent (subRoot);
            yield return new WaitForSeconds (4.5f);
            shooter2.gameObject.SetActive (false);
            spineAnim.AnimationName = "back_fight_2";
            yield return new WaitForSeconds(1);
        }

    }

}
