using UnityEngine;

/// <summary>
/// 精灵渐现: while enabled the sprite's alpha rises to 1 over duration seconds.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteFadeIn : MonoBehaviour
{
    public float duration = 0.2f;

    void Update()
    {
        var sr = GetComponent<SpriteRenderer>();
        Color c = sr.color;
        c.a = Mathf.Min(1f, c.a + Time.deltaTime / duration);
        sr.color = c;
    }
}
