/*
 * Plays animName once on track 0 of the SkeletonGraphic on this object, then replays it every
 * interval seconds through a self-rescheduling, name-based Invoke.
 */
using UnityEngine;
using Spine.Unity;

public class SpineUIAnimInterval : MonoBehaviour
{
	SkeletonGraphic skeletonGraphic;

	public float interval = 4.0f;

	public string animName = "animation";

	// Use this for initialization
	void Start ()
	{
		skeletonGraphic = GetComponent<SkeletonGraphic> ();

		playAnimation ();
	}

	void playAnimation ()
	{
		skeletonGraphic.AnimationState.SetAnimation (0, animName, false);
		Invoke ("playAnimation", interval);
	}

}
