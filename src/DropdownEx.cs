/*
 * Dropdown that listens for clicks on each option item it creates and passes the clicked item's
 * position to onOptionSelecCB.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DropdownEx:Dropdown
{
	public Action<int> onOptionSelecCB;

	public void SetCaptionText(string text)
	{
		captionText.text = text;
	}


	protected override DropdownItem CreateItem(DropdownItem itemTemplate)
	{
		var item = base.CreateItem(itemTemplate);
		ClickBehaviour.RegisterEventListener(item.gameObject, OnOptionSelected);
		return item;
	}

	private void OnOptionSelected(GameObject go, UnityEngine.EventSystems.BaseEventData eventData)
	{
		int ret = -1;
		var com = go.transform;
		var parent = com.parent;
		for(int i =0 ; i < parent.childCount;i++)
		{
			if(parent.GetChild(i) == com)
			{
				// Subtracts one for the parent's first child, so the third child gives 1; an item
				// not found reports -1.
				ret = i - 1;
				break;
			}
		}

		if (onOptionSelecCB != null)
		{
			onOptionSelecCB(ret);
		}
	}

}
