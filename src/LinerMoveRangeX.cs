using UnityEngine;

/// <summary>
/// 左右来回移动: patrols the local x between minX and maxX at speed.
/// </summary>
public class LinerMoveRangeX : MoveBase
{
    public float speed = 100;
    public float minX = 160;
    public float maxX = 480;

    void Update()
    {
        Vector3 pos = transform.localPosition;
        pos.x += speed * Time.deltaTime;
        // At an end the direction turns round.
        if (pos.x > maxX)
        {
            pos.x = maxX;
            speed = -Mathf.Abs(speed);
        }
        else if (pos.x < minX)
        {
            pos.x = minX;
            speed = Mathf.Abs(speed);
        }
        transform.localPosition = pos;
    }
}
