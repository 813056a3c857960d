using UnityEngine;

/// <summary>
/// 移动组件的基类
/// </summary>
public class MoveBase : MonoBehaviour
{
    /// <summary>
    /// One frame of a patrol between min and max: the value moves by speed, and at an end it stops
    /// there and speed turns round.
    /// </summary>
    protected static float Patrol(float value, float min, float max, ref float speed)
    {
        value += speed * Time.deltaTime;
        if (value > max)
        {
            value = max;
            speed = -Mathf.Abs(speed);
        }
        else if (value < min)
        {
            value = min;
            speed = Mathf.Abs(speed);
        }
        return value;
    }
}
