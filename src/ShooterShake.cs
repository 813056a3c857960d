/*
 * Plays a short upward recoil on this transform's local y over duration seconds, then returns it
 * to where it started.
 */
using System.Collections;
using UnityEngine;

public class ShooterShake : MonoBehaviour
{

    public float duration = 0.1f;//抖动所需时间
    public float shakeAmount = 5; //抖动大小

    public void Play()
    {
        // Each call starts a new run. Overlapping runs add their offsets, but each run still nets
        // to zero.
        StartCoroutine(DoAnimation());
    }

    private IEnumerator DoAnimation()
    {
        // The steps are +0.5, +0.3, +0.2, then -0.5, -0.3, -0.2 of shakeAmount, which sum to zero.
        // With 5 the object rises by 2.5, 1.5 and 1 to +5, then comes back down.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + shakeAmount * 0.5f, transform.localPosition.z);
        // Five waits of duration × 0.2 make the whole shake last duration, which is 0.1 s by
        // default.
        yield return new WaitForSeconds(duration * 0.2f);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + shakeAmount * 0.3f, transform.localPosition.z);
        yield return new WaitForSeconds(duration * 0.2f);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y + shakeAmount * 0.2f, transform.localPosition.z);
        yield return new WaitForSeconds(duration * 0.2f);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - shakeAmount * 0.5f, transform.localPosition.z);
        yield return new WaitForSeconds(duration * 0.2f);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - shakeAmount * 0.3f, transform.localPosition.z);
        yield return new WaitForSeconds(duration * 0.2f);
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y - shakeAmount * 0.2f, transform.localPosition.z);
    }
}
