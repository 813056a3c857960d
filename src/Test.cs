using UnityEngine;

public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Sets a fill of 0.5 on this renderer's material, with fill method 1 and fill origin 2.
        var spriteRenderer = GetComponent<SpriteRenderer>();
        spriteRenderer.material.SetFloat("_Fill",0.5f);
        spriteRenderer.material.SetInt("_FillMethod", 1);
        spriteRenderer.material.SetInt( "_FillOrigin", 2);
    }
}
