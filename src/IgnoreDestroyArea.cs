using UnityEngine;

/// <summary>
/// 不被销毁区域销毁的标识
/// </summary>
public class IgnoreDestroyArea : MonoBehaviour {

}
