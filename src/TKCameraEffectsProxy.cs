/*
 * Each time this object is enabled, a shake starts if a main camera exists and bShake is set.
 * After shakeDelay seconds, the main camera's CameraShake component gets this object's duration,
 * amount and decay settings.
 */
using UnityEngine;
using System.Collections;
using WelviVio;

/// <summary>
/// 摄像机特效代理
/// </summary>
public class TKCameraEffectsProxy: MonoBehaviour
{
    public bool bShake;

    public float shakeDelay;

    public float shakeTime;

    public bool bPostEffects;

    public float postEffectDelay;

    public float postEffectLife;

    public float shakeAmount = 0.2f;

    /// <summary>
    /// 衰减
    /// </summary>
    public float decreaseFactor = 1.0f;

    void OnEnable()
    {
        Camera cam = Camera.main;
        if (cam == null || !bShake)
        {
            return;
        }
        StartCoroutine(CameraShake());
    }

    IEnumerator CameraShake()
    {
        yield return new WaitForSeconds(shakeDelay);

        Camera cam = Camera.main;
        WelviVio.CameraShake camShake = cam.GetComponent<WelviVio.CameraShake>();

        if (camShake != null) 
        { 
			camShake.Shake = shakeTime;
			camShake.shakeAmount = shakeAmount;
            camShake.decreaseFactor = decreaseFactor;
            // After the shake duration the decay rate goes back to 1, the initial value in
            // CameraShake, so this effect's setting does not carry over to later shakes.
            yield return new WaitForSeconds(shakeTime);
            camShake.decreaseFactor = 1.0f;
        }

    }
}
