using UnityEngine;

/// <summary>
/// 随机方向的直线移动: on its first frame picks a speed between min and max on each axis, then
/// moves at it; with autoRotate the object turns to face where it goes.
/// </summary>
public class RandLinerMove : MoveBase
{
    public bool autoRotate = true;
    public Vector2 min;
    public Vector2 max;

    private Vector2 speed;

    void Start()
    {
        speed = new Vector2(Random.Range(min.x, max.x), Random.Range(min.y, max.y));
        if (autoRotate && speed != Vector2.zero)
        {
            // A sprite facing down turns to face its direction.
            float angle = Mathf.Atan2(speed.y, speed.x) * Mathf.Rad2Deg + 90;
            transform.rotation = Quaternion.Euler(0f, 0f, angle);
        }
    }

    void Update()
    {
        transform.localPosition += new Vector3(speed.x * Time.deltaTime, speed.y * Time.deltaTime, 0f);
    }
}
