using UnityEngine;

/// <summary>
/// 移动组件的基类
/// </summary>
public class MoveBase : MonoBehaviour
{
}
