// Stand-in for FXMaker's NsEffectManager: speed and activation changes passed to a hierarchy's effect scripts.
using System.Collections.Generic;
using UnityEngine;

public static class NsEffectManager
{
    static readonly HashSet<GameObject> _busy = new HashSet<GameObject>();

    /// <summary>Tells every effect script under target (inactive ones too) the new speed rate, at run time.</summary>
    public static void AdjustSpeedRuntime(GameObject target, float fSpeedRate)
    {
        if (target == null || !_busy.Add(target)) return;
        try
        {
            foreach (var fx in target.GetComponentsInChildren<NcEffectBehaviour>(true)) fx.OnUpdateEffectSpeed(fSpeedRate, true);
        }
        finally { _busy.Remove(target); }
    }

    /// <summary>Tells every effect script under target, then sets target and all its descendants active or inactive.</summary>
    public static void SetActiveRecursively(GameObject target, bool bActive)
    {
        if (target == null || !_busy.Add(target)) return;
        try
        {
            foreach (var fx in target.GetComponentsInChildren<NcEffectBehaviour>(true)) fx.OnSetActiveRecursively(bActive);
            foreach (var t in target.GetComponentsInChildren<Transform>(true)) if (t != null) t.gameObject.SetActive(bActive);
        }
        finally { _busy.Remove(target); }
    }
}
