/*
 * Darkens the Spine graphic in five steps on press and brightens it on release. On click it plays
 * "push", then after 0.5 seconds opens the level selection panel and returns to a looping
 * "standby".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using BaaBaaPlane.Stage;

public class StartGameBtn : MonoBehaviour,IPointerDownHandler,IPointerUpHandler,IPointerClickHandler
{
	public Spine.Unity.SkeletonGraphic skeletonGraphic;
	public void OnPointerDown(PointerEventData eventData)
	{
		StartCoroutine(ChangeToGray());
	}

	IEnumerator ChangeToGray()
	{
		for(int i=1;i<=5;i++)
		{
			// For i = 1 to 5 the value goes 230, 205, 180, 155, 130 out of 255, ending at about
			// 0.51.
			float value = (255 - i*25)/255f;
			skeletonGraphic.color = new Color(value,value,value);
			yield return new WaitForSeconds(0.015f);
		}
	}


	public void OnPointerUp(PointerEventData eventData)
	{
		StartCoroutine(RestoreColor());
	}

	IEnumerator RestoreColor()
	{
		for(int i=1;i<=5;i++)
		{
			// Starts at 155 and climbs to 255, back to full brightness from the 130 that pressing
			// reaches.
			float value = (130 + i*25)/255f;
			skeletonGraphic.color = new Color(value,value,value);
			yield return new WaitForSeconds(0.015f);
		}
	}
	void IPointerClickHandler.OnPointerClick (PointerEventData eventData)
	{
		skeletonGraphic.AnimationState.SetAnimation (0, "push", false);
		// ShowLevelSelect is invoked by name, so renaming it breaks this call without a compile
		// error.
		Invoke ("ShowLevelSelect", 0.5f);
	}

	void ShowLevelSelect ()
	{
		var tPopLayout = new LevelSelectionPanel ("prefab/level_selection", "level_selection_panel", string.Empty, true, false);
		tPopLayout.isAlphaMask = false;
		tPopLayout.isBlurBackGround = false;
		tPopLayout.show ();

		skeletonGraphic.AnimationState.SetAnimation (0, "standby", true);
	}
}
