/*
 * Mirrors runtime speed changes and recursive activation of its host effect onto a separately
 * linked GameObject; Create adds the component and assigns the link in one step.
 */
using UnityEngine;

public class NcDetachObject : NcEffectBehaviour
{
	public GameObject m_LinkGameObject;

	public static NcDetachObject Create(GameObject parentObj, GameObject linkObject)
	{
		NcDetachObject ncDetachObject = parentObj.AddComponent<NcDetachObject>();
		ncDetachObject.m_LinkGameObject = linkObject;
		return ncDetachObject;
	}

	public override void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime)
	{
		if (!bRuntime)
		{
			return;
		}
		NsEffectManager.AdjustSpeedRuntime(this.m_LinkGameObject, fSpeedRate);
	}

	public override void OnSetActiveRecursively(bool bActive)
	{
		// Activation is skipped when no link has been set.
		if (this.m_LinkGameObject == null)
		{
			return;
		}
		NsEffectManager.SetActiveRecursively(this.m_LinkGameObject, bActive);
	}
}
