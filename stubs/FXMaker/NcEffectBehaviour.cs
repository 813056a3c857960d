// Stand-in for FXMaker's NcEffectBehaviour: the base of the effect scripts, told of speed and activation changes.
using UnityEngine;

public class NcEffectBehaviour : MonoBehaviour
{
    /// <summary>Called by NsEffectManager.AdjustSpeedRuntime on every effect script of the object's hierarchy.</summary>
    public virtual void OnUpdateEffectSpeed(float fSpeedRate, bool bRuntime) { }

    /// <summary>Called by NsEffectManager.SetActiveRecursively on every effect script of the object's hierarchy.</summary>
    public virtual void OnSetActiveRecursively(bool bActive) { }
}
