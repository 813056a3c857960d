/*
 * Drives a boss through an endless, time-scripted attack cycle. Start runs the base setup,
 * launches Go and fetches LinerMoveRangeX. After a 2.2-second intro, Go loops through idle, wave,
 * spread, big-bullet and laser steps, each switching a Spine animation and turning shooter roots
 * on and off after fixed waits. Horizontal movement is switched off while the laser winds up and
 * back on once the beam is fully open. Go waits on LaserEntryAnim and LaserOutAnim as nested
 * coroutines, so the beam is fully widened or closed before the next step runs.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;

public class BossLv4 : BossBase
{
	public GameObject shootRoot1;
	public GameObject shootRoot2;
	public GameObject shootRoot3;
	public GameObject shootRoot4;
	public GameObject shootRoot5;

	public LineRenderer laser;
	public CalvaLor.ExternalPrefab laserHint;

	/// <summary>
	/// Full laser width at the start (x) and end (y) of the line. The entry and exit animations
	/// scale toward and away from these values in fifths.
	/// </summary>
	private Vector2 laserWidth = new Vector2 (200f,200f);

	private LinerMoveRangeX linerMoveRangeX;

    protected override void Start ()
	{
		base.Start();
		StartCoroutine (Go ());
		// Fetched after StartCoroutine. Go first touches linerMoveRangeX only after its 2.2-second
		// intro wait, so the field is set by then.
		linerMoveRangeX = GetComponent<LinerMoveRangeX>();
	}

	protected virtual IEnumerator Go()
	{
		#region //出场动画
		spineAnim.loop = false;
		spineAnim.AnimationName = "beginning";
		yield return new WaitForSeconds (2.2f);
		#endregion

		while (true) 
		{
			linerMoveRangeX.enabled = true;

			#region //待机

			spineAnim.loop = true;
			spineAnim.AnimationName = "standby";
			yield return new WaitForSeconds (1f);

			#endregion

			#region //波浪子弹
			shootRoot1.gameObject.SetActive (true);
			yield return new WaitForSeconds (3f);
			shootRoot1.gameObject.SetActive (false);
			yield return new WaitForSeconds (3f);

			#endregion

			#region //散弹
			shootRoot2.gameObject.SetActive (true);
			yield return new WaitForSeconds (6f);
			shootRoot2.gameObject.SetActive (false);
			yield return new WaitForSeconds (1f);
			#endregion

			#region //大子弹

			spineAnim.loop = false;
			spineAnim.AnimationName = "attact";
			yield return new WaitForSeconds (1f);

			shootRoot3.gameObject.SetActive (true);
			yield return new WaitForSeconds (0.5f);
			shootRoot3.gameObject.SetActive (false);

			spineAnim.loop = true;
			spineAnim.AnimationName = "standby";
			yield return new WaitForSeconds (2f);
			#endregion

			#region //激光

			// The boss holds still from the wind-up animation until the beam has opened and
			// shootRoot4 has fired. Movement is re-enabled only for the five seconds the beam
			// stays open.
			linerMoveRangeX.enabled = false;
			spineAnim.loop = false;
			spineAnim.AnimationName = "attact";
			yield return new WaitForSeconds (1f);

			laserHint.gameObject.SetActive (true);
			laserHint.DestroyPrefab ();
			laserHint.CheckInstance ();
			yield return new WaitForSeconds(0.5f);


			shootRoot5.gameObject.SetActive (true);
			GameLogic.current.ShakeCamera (3.2f, 9);
			yield return LaserEntryAnim ();

			shootRoot4.gameObject.SetActive (true);
			yield return new WaitForSeconds (0.5f);
			shootRoot4.gameObject.SetActive (false);

			linerMoveRangeX.enabled = true;
			yield return new WaitForSeconds (5f);

			yield return LaserOutAnim ();
			shootRoot5.gameObject.SetActive (false);
			#endregion
		}
	}

	private IEnumerator LaserEntryAnim()
	{
		// Five steps, 0.015 s apart, grow the width in fifths. With 200 this gives 40, 80, 120,
		// 160 and 200, reaching full width after about 0.075 s.
		for (int i = 1; i <= 5; i++)
		{
			yield return new WaitForSeconds(0.015f);
			float startWidth = laserWidth.x / 5f * i;
			float endWidth = laserWidth.y / 5f * i;
			laser.startWidth = startWidth;
			laser.endWidth = endWidth;
		}
	}
	private IEnumerator LaserOutAnim()
	{
		// Mirror of the entry steps: 160, 120, 80, 40, 0. The beam is at zero width before Go
		// turns shootRoot5 off.
		for (int i = 1; i <= 5; i++)
		{
			yield return new WaitForSeconds(0.015f);
			float startWidth = laserWidth.x - laserWidth.x / 5f * i;
			float endWidth = laserWidth.y - laserWidth.y / 5f * i;
			laser.startWidth = startWidth;
			laser.endWidth = endWidth;
		}
	}
}
