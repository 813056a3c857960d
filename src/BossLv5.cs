/*
 * Runs a scripted boss pattern as one coroutine started from Start. After an intro animation with
 * a camera shake and one opening shootRoot1 volley, Go loops forever through a fixed sequence.
 * Each step pairs a Spine animation with briefly activating one of six shooter roots. Every attack
 * is timed by WaitForSeconds rather than by animation events, so changing an animation's length
 * means retuning the waits around it. attackTips is shown for one second before the shootRoot5
 * bursts, and shootRoot1 fires again at the end of each pass.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
using CalvaLor;
using WelviVio;
using System.Collections.Generic;

public class BossLv5 : BossBase
{
    public GameObject shootRoot1;
	public GameObject shootRoot2;
	public GameObject shootRoot3;
	public GameObject shootRoot4;
	public GameObject shootRoot5;
	public GameObject shootRoot6;

	public GameObject attackTips;

	protected override void Start ()
	{
		base.Start();
		StartCoroutine (Go ());
	}

	protected virtual IEnumerator Go()
	{
		#region //出场动画

		spineAnim.AnimationName = "animation2";
		GameLogic.current.ShakeCamera (3.5f, 7);
		yield return new WaitForSeconds (3.5f);

		#endregion

		//根据敌人兵种随机发出子弹
		shootRoot1.SetActive (true);
		// shootRoot1 stays active for 0.6 s here and again at the end of every loop pass.
		yield return new WaitForSeconds (0.6f);
		shootRoot1.SetActive (false);
		yield return new WaitForSeconds (0.2f);

		while (true)
		{
			// 扔3个炮弹
			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (1f);

			spineAnim.AnimationName = "animation3";
			shootRoot2.SetActive (true);
			yield return new WaitForSeconds (0.83f);
			shootRoot2.SetActive (false);

			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (1f);

			//扔1个导弹
			spineAnim.AnimationName = "animation4";
			// shootRoot3 is enabled 0.35 s into animation4 and kept on only 0.15 s. The second
			// missile step keeps shootRoot4 on for 0.3 s.
			yield return new WaitForSeconds (0.35f);
			shootRoot3.SetActive (true);
			yield return new WaitForSeconds (0.15f);
			shootRoot3.SetActive (false);

			yield return new WaitForSeconds (1.5f);

			// 扔1个导弹
			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (0.5f);

			spineAnim.AnimationName = "animation4";
			yield return new WaitForSeconds (0.35f);
			shootRoot4.SetActive (true);
			yield return new WaitForSeconds (0.3f);
			shootRoot4.SetActive (false);

			yield return new WaitForSeconds (1.35f);

			// 安全雷 3s可消
			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (1.5f);

			// The tip object is visible for exactly one second, and it is hidden again before
			// animation5 and the bursts start.
			attackTips.gameObject.SetActive (true);
			yield return new WaitForSeconds (1f);
			attackTips.gameObject.SetActive (false);

			spineAnim.AnimationName = "animation5";
			// Two identical bursts. Each waits 0.2 s, plays the sound once, keeps shootRoot5
			// active 2.9 s, then pauses 0.2 s, for 6.6 s in total.
			for (int i = 0; i < 2; ++i)
			{
				yield return new WaitForSeconds (0.2f);
				TKAudioPlayManager.instance.Play ("audio|pen_bing", TKAudioPlayManagerType.ONCE, false, null);
				shootRoot5.SetActive (true);
				yield return new WaitForSeconds (2.9f);
				shootRoot5.SetActive (false);
				yield return new WaitForSeconds (0.2f);
			}

			spineAnim.AnimationName = "animation3";
			yield return new WaitForSeconds (0.2f);

			shootRoot6.SetActive (true);
			yield return new WaitForSeconds (0.5f);
			shootRoot6.SetActive (false);
			yield return new WaitForSeconds (0.1f);

			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (2);

			//下方攻击
			spineAnim.AnimationName = "animation3";
			yield return new WaitForSeconds (0.2f);

			shootRoot1.SetActive (true);
			yield return new WaitForSeconds (0.6f);
			shootRoot1.SetActive (false);

			spineAnim.AnimationName = "animation";
			yield return new WaitForSeconds (2);
		}
	}
}
