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
        pos.x = Patrol(pos.x, minX, maxX, ref speed);
        transform.localPosition = pos;
    }
}
