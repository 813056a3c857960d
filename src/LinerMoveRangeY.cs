using UnityEngine;

/// <summary>
/// 上下来回移动: patrols the local y between minY and maxY at speed.
/// </summary>
public class LinerMoveRangeY : MoveBase
{
    public float speed = 100;
    public float minY = 800;
    public float maxY = 1000;

    void Update()
    {
        Vector3 pos = transform.localPosition;
        pos.y += speed * Time.deltaTime;
        // At an end the direction turns round.
        if (pos.y > maxY)
        {
            pos.y = maxY;
            speed = -Mathf.Abs(speed);
        }
        else if (pos.y < minY)
        {
            pos.y = minY;
            speed = Mathf.Abs(speed);
        }
        transform.localPosition = pos;
    }
}
