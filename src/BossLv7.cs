/*
 * Scripts a boss that enters with a timed intro, then turns on vertical movement and loops forever
 * through four attacks. Start launches Go before fetching LinerMoveRangeY; Go first uses it only
 * after 4.4 seconds of intro waits. In the loop, a fight animation accompanies each attack and
 * default is restored during the pauses between them. The second attack enables three roots
 * together for six seconds.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using CalvaLor;
using WelviVio;

public class BossLv7 : BossBase
{
	public GameObject shootRoot1;
	public GameObject shootRoot2;
	public GameObject shootRoot3;
	public GameObject shootRoot4;
	public GameObject shootRoot5;
	public GameObject shootRoot6;

	private LinerMoveRangeY linerMoveRangeY;

	protected override void Start ()
	{
		base.Start();
		StartCoroutine (Go ());
		linerMoveRangeY = GetComponent<LinerMoveRangeY>();
	}

	protected virtual IEnumerator Go()
	{
		#region //出场动画

		yield return new WaitForSeconds (2f);

		spineAnim.AnimationName = "comeout2";
		yield return new WaitForSeconds (1.4f);

		spineAnim.AnimationName = "default";
		yield return new WaitForSeconds (1f);

		linerMoveRangeY.enabled = true;

		#endregion

		while (true)
		{
			spineAnim.AnimationName = "fight1";
			shootRoot1.SetActive (true);
			// shootRoot1 stays on for 7 s under fight1, the longest single attack in the cycle.
			yield return new WaitForSeconds (7f);
			shootRoot1.SetActive (false);

			spineAnim.AnimationName = "default";
			yield return new WaitForSeconds (2f);

			spineAnim.AnimationName = "fight12";
			yield return new WaitForSeconds (2f);
			//散弹 左右冲击波……

			shootRoot2.SetActive (true);
			shootRoot3.SetActive (true);
			shootRoot4.SetActive (true);
			yield return new WaitForSeconds (6f);

			shootRoot2.SetActive (false);
			shootRoot3.SetActive (false);
			shootRoot4.SetActive (false);

			spineAnim.AnimationName = "default";
			yield return new WaitForSeconds (2f);

			//地雷
			spineAnim.AnimationName = "fight12";
			shootRoot5.SetActive (true);

			// Played once per cycle, at the moment shootRoot5 turns on.
			TKAudioPlayManager.instance.Play ("audio|peng_huo", TKAudioPlayManagerType.ONCE, false, null);

			yield return new WaitForSeconds (3.5f);
			shootRoot5.SetActive (false);
			spineAnim.AnimationName = "default";
			yield return new WaitForSeconds (1f);

			//子弹
			spineAnim.AnimationName = "fight12";
			shootRoot6.SetActive (true);
			yield return new WaitForSeconds (1f);
			shootRoot6.SetActive (false);
			spineAnim.AnimationName = "default";
			yield return new WaitForSeconds (3f);
		}
	}
}
