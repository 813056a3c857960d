/*
 * An enemy brick that swaps its sprite as it loses health. OnEnable sizes each sprite's share of
 * the health range, and every hit that leaves the brick alive recomputes which sprite to show. On
 * death it also kills the Enemy found in each direct child and plays a sound.
 */
using UnityEngine;
using System.Collections.Generic;
using CalvaLor;
using WelviVio;

public class DynamicBrick : Enemy {

	public List<Sprite> spritesList;

	private int curShowIndex = 0;

	/// <summary>
	/// Fraction of lost health per sprite; with 4 sprites it is 0.25. It stays 1 when the list has
	/// fewer than two entries.
	/// </summary>
	private float changeIndexUnit = 1f;

	protected override void OnEnable ()
	{
		base.OnEnable ();
		if(null != spritesList && spritesList.Count > 1)
		{
			changeIndexUnit = 1f / spritesList.Count;
		}
	}

	public override void OnHit (int hpLose)
	{
		base.OnHit (hpLose);

		if(!isAlreadyDied)
		{
			UpdateState();
		}
	}

	protected virtual void UpdateState()
	{
		if(null == spritesList || spritesList.Count < 2)
		{
			return;
		}

		//跟当前状态计算改变状态
		float curPercent = (hp - currentHP) * 1f / hp;
		// Example with hp 100, currentHP 60 and 4 sprites: lost share 0.4, and 0.4 / 0.25 = 1.6,
		// which floors to index 1.
		int changeIndex = (int)System.Math.Floor(curPercent / changeIndexUnit);
		

		if(changeIndex != curShowIndex)
		{
			SpriteRenderer render = GetComponent<SpriteRenderer>();
			if(null != render)
			{
				render.sprite = spritesList[changeIndex];
			}
		}
	}

	public override bool GoDie ()
	{
		if(base.GoDie()){
			// Iterates direct children only; GetComponentInChildren then searches each child's own
			// subtree.
			foreach (Transform item in gameObject.transform) {
				Enemy enemy = item.gameObject.GetComponentInChildren<Enemy> ();
				if (enemy != null) {
					enemy.GoDie ();
				}
			}
			TKAudioPlayManager.instance.Play ("audio|enemy_wall", TKAudioPlayManagerType.ONCE, false, null);
			return true;
		}
		return false;
	}
}
