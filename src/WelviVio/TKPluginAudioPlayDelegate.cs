/*
 * Holds static, settable delegate slots through which audio components request preload, play and
 * stop without depending on an audio implementation, plus the data object passed for Wwise
 * playback. The callers in these files null-check each slot, so an unassigned slot means the
 * request is skipped silently. They also discard the uint that the play functions return.
 */
using System;
using UnityEngine;

namespace WelviVio
{
    //声音相关
    public static class TKPluginAudioPlayDelegate
    {
        //提前加载AudioClip
        public static Action<string> PreLoadAudioClipFunc { get; set; }

        //停止当前AudioClip
        public static Action<AudioClip> StopAudioFuncByClip { get; set; }
        /// <summary>
        /// Stops audio by asset path string, the counterpart of StopAudioFuncByClip.
        /// </summary>
        public static Action<string> StopAudioFuncByName { get; set; }
        
        //播放背景音
        public static Action<AudioClip,TKAudioPlayManagerType> PlayAudioClipBackMusicFunc { get; set; }
        
        //播放短音效
        public static Func<AudioClip,TKAudioPlayManagerType,bool,Action<AudioSource>,uint> PlayAudioClipFunc { get; set; }
        
        //播放Asset 背景音
        public static Action<string, TKAudioPlayManagerType> PlayAssetBackMusicFunc { get; set; }
        
        //播放Asset 短音效
        public static Func<string,TKAudioPlayManagerType,bool,Action<AudioSource>,uint> PlayAssetAudioFunc { get; set; }

        //播放wwise 
        public static Action<WwisePlayBankData> PlayWwiseBankFunc { get; set; }
        
        //停止wwise
        public static Action<uint> StopPlayWwiseBankFunc { get; set; }
    }

    //Wwise音效播放Bank数据结构
    public class WwisePlayBankData
    {
        /// <summary>
        /// The GameObject the Wwise event is tied to; AudioPlay and ClickAudioPlay pass their own.
        /// </summary>
        public GameObject gameObject;
        public string wwise_bankName = string.Empty;
        public string wwise_eventName = string.Empty; 
        
        public string wwise_stateGroup = string.Empty;
        public string wwise_state = string.Empty;
        
        //非事件音效 背景音效或者按钮音效
        public bool isBackGround;   

        /// <summary>
        /// Hidden in the Inspector. The object initialisers in AudioPlay and ClickAudioPlay leave
        /// it at 0.
        /// </summary>
        [HideInInspector]
        public uint iPlayingID;
    }

}
