using UnityEngine;
using BaaBaaPlane;

/// <summary>
/// 静态的障碍
/// </summary>
public class StaticBrick : Brick
{
}
