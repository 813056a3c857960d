/*
 * Runs a two-phase boss. After a two-second wait it enables vertical movement, plays an opening
 * attack and a change animation, then stops movement and tweens itself to a fixed height. The
 * first-phase loop repeats missile and cannon attacks and, at the end of each pass, compares
 * currentHP with lowHpValue. Once health is below that value it plays back_change and leaves the
 * loop. A second tween then moves the boss to another height, and the second-phase loop repeats
 * shootRoot1 and shootRoot2 forever.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using CalvaLor;
using WelviVio;
using NTween;

public class BossLv8 : BossBase
{
	//散弹
	public GameObject shootRoot1;
	//左右散弹
	public GameObject shootRoot2;
	//绿激光
	public GameObject shootRoot3;
	//加农炮
	public GameObject shootRoot4;
	//尾部炮塔
	public GameObject shootRoot5;

	private LinerMoveRangeY linerMoveRangeY;

	public int lowHpValue = 20000;

	protected override void Start ()
	{
		base.Start();
		StartCoroutine (Go ());
		linerMoveRangeY = GetComponent<LinerMoveRangeY>();
	}

	protected virtual IEnumerator Go()
	{
		yield return new WaitForSeconds (2f);

		linerMoveRangeY.enabled = true;

		#region //开始

		spineAnim.AnimationName = "fight_1";
		shootRoot1.SetActive (true);
		yield return new WaitForSeconds (5.5f);

		shootRoot1.SetActive (false);
		yield return new WaitForSeconds (2f);

        shootRoot2.SetActive (true);
        yield return new WaitForSeconds (1f);
		spineAnim.AnimationName = "comeout";
		shootRoot2.SetActive (false);
		yield return new WaitForSeconds (1f);

		spineAnim.loop = false;
		spineAnim.AnimationName = "change";
		yield return new WaitForSeconds (9f);
		linerMoveRangeY.enabled = false;

		// A new TweenPosition component is added, and the coroutine waits its 0.5 s duration
		// before attacking. tempMove is read again when the second tween is built.
		TweenPosition tempMove = gameObject.AddComponent<TweenPosition>();
		tempMove.from = gameObject.transform.localPosition;
		tempMove.to = new Vector3 (tempMove.from.x, 900f, tempMove.from.z);
		tempMove.duration = 0.5f;
		yield return new WaitForSeconds (0.5f);
		#endregion

		while (true)
		{

			#region //导弹、炮

			spineAnim.loop = true;
			spineAnim.AnimationName = "fight_4";
			//扔追踪
			shootRoot3.SetActive (true);
			yield return new WaitForSeconds (7.9f);

			shootRoot3.SetActive (false);
			spineAnim.loop = false;
			spineAnim.AnimationName = "re_fight";
			yield return new WaitForSeconds (5f);

			spineAnim.loop = true;
			spineAnim.AnimationName = "fight_2";
			shootRoot4.SetActive (true);
			shootRoot5.SetActive (true);
			yield return new WaitForSeconds (13.5f);

			shootRoot4.SetActive (false);
			shootRoot5.SetActive (false);
			spineAnim.loop = false;
			spineAnim.AnimationName = "back_re_fight";

			#endregion

			yield return new WaitForSeconds (2.0f);

			#region //直接变身

			// Checked only once per pass, after back_re_fight starts, so a boss that drops below
			// the threshold mid-attack finishes that pass first. With the default 20000, a boss at
			// 19999 switches here, while one at 20000 runs another pass.
			if (currentHP < lowHpValue)
			{
				spineAnim.loop = false;
				spineAnim.AnimationName = "back_change";
				break;
			}

			#endregion
		}

		TweenPosition tempMove2 = gameObject.AddComponent<TweenPosition>();
		tempMove2.from = gameObject.transform.localPosition;
		// x and z come from tempMove.from, the position captured before the first tween; y is set
		// to 1140.
		tempMove2.to = new Vector3 (tempMove.from.x, 1140f, tempMove.from.z);
		tempMove2.duration = 1.5f;
		yield return new WaitForSeconds (1.5f);

		#region //第二形态

		// Looping is set once here and never turned off in the second phase, so both of its
		// animations loop.
		spineAnim.loop = true;
		while (true)
		{
			spineAnim.AnimationName = "fight_1";
			shootRoot1.SetActive (true);
			yield return new WaitForSeconds (5f);

			shootRoot1.SetActive (false);
			yield return new WaitForSeconds (1.2f);

			shootRoot2.SetActive (true);
			yield return new WaitForSeconds (1f);
			spineAnim.AnimationName = "comeout";
			shootRoot2.SetActive (false);
			yield return new WaitForSeconds (7f);
		}
		#endregion

	}
}
