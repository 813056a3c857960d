using UnityEngine;

/// <summary>
/// 匀速直线移动: moves the local position by speed units a second.
/// </summary>
public class LinerMove : MoveBase
{
    public Vector2 speed;

    public void UpdateSpeed(Vector2 newSpeed)
    {
        speed = newSpeed;
    }

    void Update()
    {
        transform.localPosition += new Vector3(speed.x * Time.deltaTime, speed.y * Time.deltaTime, 0f);
    }
}
