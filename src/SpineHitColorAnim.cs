using UnityEngine;
using System.Collections;

/// <summary>
/// Plays a short hit flash on a Spine mesh each time it is enabled, through a property block so the
/// shared material stays untouched, then disables itself after Intervals seconds so a later enable
/// can replay it.
/// </summary>
public class SpineHitColorAnim : MonoBehaviour {

    MeshRenderer meshRenderer;
    MaterialPropertyBlock mpb;

    public float duration = 0.05f;
    public float Intervals = 0.4f;

    private void OnEnable()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        mpb = new MaterialPropertyBlock();
        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        // Random.Range(0, 100) gives 0 to 99, so about one hit in five also turns the fill red;
        // otherwise no fill color is set on the new block.
        if(Random.Range(0,100) < 20)
            mpb.SetColor("_FillColor", new Color(1f, 0f, 0f, 1f));
        mpb.SetFloat("_FillPhase", 0.8f);
        meshRenderer.SetPropertyBlock(mpb);
        yield return new WaitForSeconds(duration);
        mpb.SetColor("_FillColor", new Color(1f, 1f, 1f, 1f));
        mpb.SetFloat("_FillPhase", 0f);
        meshRenderer.SetPropertyBlock(mpb);

        yield return new WaitForSeconds(Intervals);
        this.enabled = false;
    }
}
