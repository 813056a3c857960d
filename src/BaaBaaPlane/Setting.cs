/*
 * Holds global on/off switches for vibration, background music, sound effects and IsLeftSide, all
 * true by default, and then calls the base class's Initialize.
 */
using CalvaLor;
using LitJson;

namespace BaaBaaPlane
{
    /// <summary>
    /// 基础设置类
    /// </summary>
    public class Setting : SettingBase<Setting>
    {
        /// <summary>
        /// 震动
        /// </summary>
        public static bool Vibration;
        /// <summary>
        /// 背景音乐
        /// </summary>
        public static bool Music;
        /// <summary>
        /// 音效
        /// </summary>
        public static bool Sound;

        public static bool IsLeftSide;
        

        static Setting()
        {
            Vibration = true;
            Music = true;
            Sound = true;
            IsLeftSide = true;
            // Runs after the defaults are assigned, so any value Initialize assigns to these
            // fields replaces them.
            Initialize();
        }
    }
}
