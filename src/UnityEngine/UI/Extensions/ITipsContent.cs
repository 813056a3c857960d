/*
 * Defines tip anchor positions and a tip contract giving display text plus the anchor to place it
 * by.
 */
namespace UnityEngine.UI.Extensions
{
    public enum TipsAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        /// <summary>
        /// Value 4 is skipped, so this is 5, LowerLeft is 6, and so on up to MiddleCenter at 11.
        /// </summary>
        MiddleRight = 5,
        LowerLeft,
        LowerCenter,
        LowerRight,
        Center,
        AutoAnchor,
        MiddleCenter
    }
}

namespace CalvaLor
{
    /// <summary>
    /// 无论是委托、匿名函数、函数指针。这些都一样，通过约定方式来约定参数签名及返回值样式.
    /// 接口访问必须是公开的
    /// </summary>
    public interface ITipsContent
    {
        /// <summary>
        /// 无论对象是什么样子的，都提供一个Text文本。至于外观，那是用来设置的！
        /// </summary>
        string TipsText { get; }
        UnityEngine.UI.Extensions.TipsAnchor Anchor { get; }
    }

}
