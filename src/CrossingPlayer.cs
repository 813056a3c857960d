/*
 * Switches a Spine-animated player between two non-looping animations. The tail effect is hidden
 * for the first animation and shown again for the second.
 */
using UnityEngine;
using Spine.Unity;

public class CrossingPlayer : MonoBehaviour {

	public GameObject tailEffect;

	public SkeletonAnimation spineAnim;

	public void ShowCrossingAnim()
	{
		spineAnim.loop = false;
		spineAnim.AnimationName = "animation";
		tailEffect.SetActive (false);
	}

	public void RemoveCrossingAnim()
	{
		spineAnim.loop = false;
		spineAnim.AnimationName = "animation2";
		tailEffect.SetActive (true);
	}
}
