using UnityEngine;

/// <summary>
/// 加速滚动的背景: scrolls down at speed; a speed raised above the prefab's own (after a crossing)
/// slows back to it by deceleration a second. With loopHeight above 0 it wraps after that height.
/// </summary>
public class ScrollBgWithAcceleration : MonoBehaviour
{
    public float speed = 100;
    public float deceleration = 2000;
    public float loopHeight = 0;

    private float normalSpeed;
    private float startY;

    void Awake()
    {
        normalSpeed = speed;
    }

    void Start()
    {
        startY = transform.localPosition.y;
    }

    void Update()
    {
        if (speed > normalSpeed)
        {
            speed = Mathf.Max(normalSpeed, speed - deceleration * Time.deltaTime);
        }
        Vector3 pos = transform.localPosition;
        pos.y -= speed * Time.deltaTime;
        if (loopHeight > 0)
        {
            while (pos.y <= startY - loopHeight)
            {
                pos.y += loopHeight;
            }
        }
        transform.localPosition = pos;
    }
}
