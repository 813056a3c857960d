/*
 * Moves the sprite's alpha back and forth between rangeMin and rangeMax, each sweep taking
 * onceDuration seconds, timed from Start, and keeps the sprite's RGB.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFadeRange : MonoBehaviour
{
    float startTime;
    float range;
    public float onceDuration = 0.5f;
    public float rangeMin;
    public float rangeMax = 1.0f;

    private SpriteRenderer spriteRenderer;

    void Start()
    {
        startTime = Time.time;
        range = rangeMax - rangeMin;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        var span = Time.time - startTime;
        // multiple counts the full sweeps so far: even sweeps rise and odd sweeps fall. For
        // example, with duration 0.5, min 0, max 1 and span 1.2, multiple is 2, the remainder is
        // 0.2, and alpha is 0.4.
        var multiple = Mathf.FloorToInt(span / onceDuration);
        span -= onceDuration * multiple;
        if (multiple % 2 == 0)
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, rangeMin + span / onceDuration * range);
        }
        else
        {
            spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, rangeMax - span / onceDuration * range);
        }
    }
}
