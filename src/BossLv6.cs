/*
 * After a 2.5-second intro wait, loops a boss forever through four timed attacks. Each attack
 * enables one shooter root for a fixed time, then disables it and pauses. The cannon step swaps
 * the body animation and restores the idle one afterwards. The laser step also plays a non-looping
 * animation on the separate headEffect skeleton.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class BossLv6 : BossBase
{
	//散弹
	public GameObject shootRoot1;
	//左右散弹
	public GameObject shootRoot2;
	//绿激光
	public GameObject shootRoot3;
	//加农炮
	public GameObject shootRoot4;
	public SkeletonAnimation headEffect;

	protected override void Start ()
	{
		base.Start();
		StartCoroutine (Go ());
	}

	protected virtual IEnumerator Go()
	{
		#region //出场动画

		yield return new WaitForSeconds (2.5f);

		#endregion

		while (true)
		{
			#region //待机

			//播放待机动画
			spineAnim.AnimationName = "animation";

			//大炮射击
			shootRoot1.SetActive (true);
			yield return new WaitForSeconds (4.1f);
			shootRoot1.SetActive (false);
			yield return new WaitForSeconds (1.0f);

            //子弹喷射
            shootRoot2.SetActive (true);
            yield return new WaitForSeconds (4.1f);
            shootRoot2.SetActive (false);
            yield return new WaitForSeconds (2f);

			//激光炮
			shootRoot3.SetActive (true);
			// Set on track 0 with loop false, so the head effect plays once per cycle while
			// shootRoot3 is active.
			headEffect.AnimationState.SetAnimation (0, "animation1", false);
			yield return new WaitForSeconds (1f);
			shootRoot3.SetActive (false);
			yield return new WaitForSeconds (1f);

            //加农炮
            spineAnim.AnimationName = "animation2";
            shootRoot4.SetActive (true);
			yield return new WaitForSeconds (4.2f);
			shootRoot4.SetActive (false);
			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (2.0f);
			#endregion
		}
	}
}
