/// <summary>
/// Blink sprite.
/// </summary>
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteBlink : MonoBehaviour
{
    public float interval = 0.25f;
    public float showTime;
    public float delayTime;

    private SpriteRenderer spriteRenderer;

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        // A showTime of 0 falls back to interval, so with the defaults the sprite shows for 0.25 s
        // and hides for 0.25 s.
        if (showTime == 0)
            showTime = interval;
    }

    void OnEnable()
    {
        // Each enable restarts the blink from the delay; OnDisable stops it and leaves whatever
        // alpha was last set.
        StartCoroutine(Go());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator Go()
    {
        if (delayTime > 0f)
            yield return new WaitForSeconds(delayTime);
        while (true)
        {
            // Blinking writes a white tint with alpha 1 or 0, which overwrites any color set on
            // the renderer.
            spriteRenderer.color = new Color(1f, 1f, 1f, 1f);
            yield return new WaitForSeconds(showTime);
            spriteRenderer.color = new Color(1f, 1f, 1f, 0f);
            yield return new WaitForSeconds(interval);
        }
    }
}
