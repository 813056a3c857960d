using UnityEngine;
using System.Collections;

/// <summary>
/// 受击变色: while enabled the sprite flashes white for duration, then the component waits
/// Intervals and turns itself off, so hits within that time do not flash again.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class HitColorAnim : MonoBehaviour
{
    public float duration = 0.05f;
    public float Intervals = 0.1f;

    private void OnEnable()
    {
        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        var sr = GetComponent<SpriteRenderer>();
        sr.material.SetColor("_FillColor", new Color(1f, 1f, 1f, 1f));
        sr.material.SetFloat("_FillAlpha", 0.8f);
        yield return new WaitForSeconds(duration);
        sr.material.SetFloat("_FillAlpha", 0f);

        yield return new WaitForSeconds(Intervals);
        this.enabled = false;
    }
}
