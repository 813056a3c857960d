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
        pos.y = Patrol(pos.y, minY, maxY, ref speed);
        transform.localPosition = pos;
    }
}
