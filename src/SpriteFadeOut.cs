using UnityEngine;

/// <summary>
/// 精灵渐隐: while enabled the sprite's alpha falls to 0 over duration seconds.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFadeOut : MonoBehaviour
{
    public float duration = 0.3f;

    void Update()
    {
        var sr = GetComponent<SpriteRenderer>();
        Color c = sr.color;
        c.a = Mathf.Max(0f, c.a - Time.deltaTime / duration);
        sr.color = c;
    }
}
