/*
 * Overrides the lose-HP color steps for a Spine mesh: each step writes _FillColor and _FillPhase
 * into one MaterialPropertyBlock and applies it to the MeshRenderer instead of editing a material.
 * The white and red steps use phase 0.8, and the restore step sets phase 0.
 */
using UnityEngine;

public class SpinePlayerLoseHpAnim : PlayerLoseHpAnim
{

    MeshRenderer meshRenderer;
    MaterialPropertyBlock mpb;

    void Start()
    {
        meshRenderer = GetComponent<MeshRenderer>();
        // The same block is reused for every step, so each step sets both properties.
        mpb = new MaterialPropertyBlock();
    }

    protected override void SetWhiteColor()
    {
        mpb.SetColor("_FillColor", new Color(1f, 1f, 1f, 1f));
        mpb.SetFloat("_FillPhase", 0.8f);
        meshRenderer.SetPropertyBlock(mpb);
    }

    protected override void SetRedColor()
    {
        mpb.SetColor("_FillColor", new Color(1f, 0f, 0f, 1f));
        mpb.SetFloat("_FillPhase", 0.8f);
        meshRenderer.SetPropertyBlock(mpb);
    }

    protected override void RestoreItemColor()
    {
        mpb.SetColor("_FillColor", new Color(1f, 1f, 1f, 1f));
        mpb.SetFloat("_FillPhase", 0f);
        meshRenderer.SetPropertyBlock(mpb);
    }
}
