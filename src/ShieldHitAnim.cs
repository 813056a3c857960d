/*
 * Flashes the target sprite's material white and then red three times, 0.1 s and then 0.05 s per
 * round, and destroys its own game object about 0.45 s after Play. Play starts the flash only
 * once; later calls do nothing.
 */
using UnityEngine;
using System.Collections;

public class ShieldHitAnim : MonoBehaviour {

    public SpriteRenderer target;      //被击中的物体

    Coroutine curCoroutine;

    public void Play()
    {
        if(this.curCoroutine == null)
            this.curCoroutine = StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        for (int i = 0; i < 3; i++) 
        {
            //变成白色
            SetWhiteColor();
            yield return new WaitForSeconds(0.1f);
            //变成红色
            SetRedColor();
            yield return new WaitForSeconds(0.05f);
        }


        GameObject.DestroyObject(this.gameObject);
    }

    protected virtual void SetWhiteColor()
    {
        // target.material gives the renderer its own material instance, so the fill properties
        // change this sprite only.
        target.material.SetColor("_FillColor", new Color(1f, 1f, 1f, 1f));
        target.material.SetFloat("_FillAlpha", 1f);
    }

    protected virtual void SetRedColor()
    {
        target.material.SetColor("_FillColor", new Color(1f, 0f, 0f, 1f));
        target.material.SetFloat("_FillAlpha", 1f);
    }

    protected virtual void RestoreItemColor()
    {
        target.material.SetColor("_FillColor", new Color(1f, 1f, 1f, 1f));
        target.material.SetFloat("_FillAlpha", 0f);
    }
}
