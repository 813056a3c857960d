/*
 * Flashes the sprite white and red five times by setting _FillColor and _FillAlpha on its
 * material, then sets the fill alpha back to zero. Play restarts the flash on each call and shakes
 * the camera.
 */
using UnityEngine;
using System.Collections;
using BaaBaaPlane;

public class PlayerLoseHpAnim : MonoBehaviour {
    private Coroutine		curCoroutine;                   // 当前协成

    public void Play() {
        // Stopping the earlier flash first keeps two loops from fighting over the colors on rapid
        // hits.
        if (curCoroutine != null) {
            StopCoroutine(curCoroutine);
        }

        // The flash starts only when this object is active, but the camera shake below runs either
        // way.
        if (gameObject.activeSelf) {
            curCoroutine = StartCoroutine(Go());
        }
        GameLogic.current.ShakeCamera(1f, 5);
    }
    
    IEnumerator Go() {
        // Five cycles of 0.1 seconds white and 0.05 seconds red make 0.75 seconds in all.
        for (int i = 0; i < 5; i++) {
            SetWhiteColor();
            yield return new WaitForSeconds(0.1f);
            SetRedColor();
            yield return new WaitForSeconds(0.05f);
        }
        RestoreItemColor();
    }

    protected virtual void SetWhiteColor() {
        var sr = gameObject.GetComponent<SpriteRenderer>();
        sr.material.SetColor("_FillColor", new Color(1, 1, 1, 1));
        sr.material.SetFloat("_FillAlpha", 0.8f);
    }
    
    protected virtual void SetRedColor() {
        var sr = gameObject.GetComponent<SpriteRenderer>();
        sr.material.SetColor("_FillColor", new Color(1, 0, 0, 1));
        sr.material.SetFloat("_FillAlpha", 0.8f);
    }
    
    protected virtual void RestoreItemColor() {
        var sr = gameObject.GetComponent<SpriteRenderer>();
        sr.material.SetColor("_FillColor", new Color(1, 1, 1, 1));
        sr.material.SetFloat("_FillAlpha", 0f);
    }
}
