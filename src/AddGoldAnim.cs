/*
 * Shows the current added-gold amount as "+N", then disposes its owning pop layout two seconds
 * later through the name-based Invoke of Close.
 */
using UnityEngine;
using UnityEngine.UI;
using CalvaLor.Item;

public class AddGoldAnim : MonoBehaviour
{
	public Text goldCount;
	
	// Use this for initialization
	void Start ()
	{
		goldCount.text = "+" + BaaBaaPlane.UserDataMgr.Instance.curAddGoldCount;
		Invoke("Close",2f);
	}

    private void Close()
    {
		gameObject.GetComponent<PopLayoutHolder>().GetPopLayout().dispose();
    }
}
