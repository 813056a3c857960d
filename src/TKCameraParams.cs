using UnityEngine;
/// <summary>
/// Unity stores camCtrl in assets as this integer, so renumbering members changes what existing
/// assets select.
/// </summary>
public enum ECameraCtrlType
{
    NONE = 0,
    TOP_CAMERA = 1,
    NOVELCHAT_CAMERA = 2,
    WEAK_CAMERA = 3,
    MULTI_PIC = 4,
    TARGET_CAMERA = 5,
    ECam_FocusNoDir = 6,
    ECam_Focus = 7,
}
/// <summary>
/// 摄像机参数对象.
/// </summary>
public class TKCameraParams : ScriptableObject
{
    //相机控制类型.
    public ECameraCtrlType camCtrl;
    /// <summary>
    /// 延迟时间.
    /// </summary>
    public float    delay;
    /// <summary>
    /// 控制时间
    /// </summary>
    public float    lifeTime;
    public float    enterTime;
    public float    exitTime;
    /// <summary>
    /// 相机距离上限.
    /// </summary>
    public float    distance;
    /// <summary>
    /// 相机上限的X旋转.
    /// </summary>
    public float    xAngle;
    /// <summary>
    /// 相机上限的Y旋转.
    /// </summary>
    public float    yAngle;
}
