/*
 * Plays one sound a set delay after the component is enabled, through the static hooks in
 * TKPluginAudioPlayDelegate. Enabling resets a countdown, and Update lowers it by scaled frame
 * time. Once the countdown drops below zero, Update dispatches from the first configured source:
 * an AudioClip, else an asset path of two '|' parts, else a Wwise bank and event. Ended then
 * blocks further plays until the next enable or PlayAudioClip. Disabling cancels a pending play,
 * and StopAudioPlay stops by clip or by path.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace WelviVio
{
    public class AudioPlay : MonoBehaviour
    {
        public AudioClip audioClip;
        public bool isBackMusic = false;
        public bool isLoop = false;
        public float delayTime = 0.0f;
        /// <summary>
        /// deltaTime is the remaining countdown in seconds; Ended true means nothing is pending.
        /// </summary>
        float deltaTime;
        bool Ended = false; 
        
        public string bankName = string.Empty;
        public string str_wise_eventName = string.Empty;
        public string str_wwise_stateGroup = string.Empty;
        public string str_wwise_state = string.Empty;

        [HideInInspector]
        public string audioAssetBundlePath = string.Empty;
        
        protected void Awake()
        {
            deltaTime = delayTime;
        }
        
        protected void Start()
        {
            // Preloading is requested only for a path that splits on '|' into exactly two parts,
            // the same form the playback branch accepts.
            if (audioAssetBundlePath.Length > 0)
            {
                string[] split = audioAssetBundlePath.Split('|');
                if (split.Length == 2)
                {
                    if (TKPluginAudioPlayDelegate.PreLoadAudioClipFunc != null)
                    {
                        TKPluginAudioPlayDelegate.PreLoadAudioClipFunc(audioAssetBundlePath);
                    }
                }
            }
            
        }
        
        protected void OnEnable()
        {
            PlayAudio();
        }
        
        protected void OnDisable()
        {
            // Setting Ended cancels a countdown that has not fired yet; OnEnable re-arms it
            // through PlayAudio.
            deltaTime = delayTime;
            Ended = true;
        }

        //播放
        public void PlayAudio()
        {
            deltaTime = delayTime;
            Ended = false;
        }

        /// <summary>
        /// A null clip is ignored. Otherwise the clip replaces the serialized one, and the given
        /// delay applies to this play only, because PlayAudio and OnEnable reset the countdown to
        /// delayTime.
        /// </summary>
        public void PlayAudioClip(AudioClip _audioClip, float _delayTime = 0.0f)
        {
            if (_audioClip != null)
            {
                audioClip = _audioClip;
                deltaTime = _delayTime;
                Ended = false;    
            }
        }

        public void StopAudioPlay()
        {
            // The clip takes precedence over the asset path, the same order playback uses.
            if (audioClip != null)
            {
                if (TKPluginAudioPlayDelegate.StopAudioFuncByClip != null)
                {
                    TKPluginAudioPlayDelegate.StopAudioFuncByClip(audioClip);
                }
            }
            else if (audioAssetBundlePath.Length > 0)
            {
                if (TKPluginAudioPlayDelegate.StopAudioFuncByName != null)
                {
                    TKPluginAudioPlayDelegate.StopAudioFuncByName(audioAssetBundlePath);
                }
            }
        }
        private void Update()
        {
            if (!Ended)
            {
                // Time.deltaTime is scaled, so the countdown stalls while Time.timeScale is 0.
                // With delayTime 0 the sound fires on the first Update, since 0 minus any positive
                // frame time is below zero.
                deltaTime -= Time.deltaTime;

                if (deltaTime < 0.0f)
                {
                    if (audioClip != null)
                    {
                        //音乐播放
                        try
                        {
                            if (isBackMusic)
                            {
                                //播放背景此类型
                                if (TKPluginAudioPlayDelegate.PlayAudioClipBackMusicFunc != null)
                                {
                                    TKPluginAudioPlayDelegate.PlayAudioClipBackMusicFunc(audioClip, isLoop ?  TKAudioPlayManagerType.LOOP : TKAudioPlayManagerType.ONCE);
                                }
                            }
                            else
                            {
                                // A non-background clip is stopped before it is played again, so a
                                // replay restarts it rather than layering a second copy.
                                if (TKPluginAudioPlayDelegate.StopAudioFuncByClip != null)
                                {
                                    TKPluginAudioPlayDelegate.StopAudioFuncByClip(audioClip);
                                }
                                if (TKPluginAudioPlayDelegate.PlayAudioClipFunc != null)
                                {
                                    TKPluginAudioPlayDelegate.PlayAudioClipFunc(audioClip,isLoop ? TKAudioPlayManagerType.LOOP : TKAudioPlayManagerType.ONCE, false, null);    
                                }
                            }
                        }
                        catch (Exception)
                        {
                           
                        }

                        // Ended is set after the try block, so an exception thrown by a hook is
                        // swallowed and the sound still counts as played.
                        Ended = true;
                    }
                    else if (audioAssetBundlePath.Length > 0)
                    {
                        string[] split = audioAssetBundlePath.Split('|');
                        // A path that does not split into two parts plays nothing and leaves Ended
                        // false, so this check runs again every frame.
                        if (split.Length == 2)
                        {
                            if (isBackMusic)
                            {
                                if (TKPluginAudioPlayDelegate.PlayAssetBackMusicFunc != null)
                                {
                                    TKPluginAudioPlayDelegate.PlayAssetBackMusicFunc(audioAssetBundlePath, isLoop ? TKAudioPlayManagerType.LOOP : TKAudioPlayManagerType.ONCE);
                                }
                            }
                            else
                            {
                                if (TKPluginAudioPlayDelegate.StopAudioFuncByName != null)
                                {
                                    TKPluginAudioPlayDelegate.StopAudioFuncByName(audioAssetBundlePath);
                                }
                                if (TKPluginAudioPlayDelegate.PlayAssetAudioFunc != null)
                                {
                                    TKPluginAudioPlayDelegate.PlayAssetAudioFunc(audioAssetBundlePath, isLoop ? TKAudioPlayManagerType.LOOP : TKAudioPlayManagerType.ONCE, false, null);
                                }
                            }

                            Ended = true;
                        }
                    }
                    else if (bankName.Length > 0 && str_wise_eventName.Length > 0)
                    {
                        //脚本加载WisePlayBank
                        WwisePlayBankData m_wisePlayBankData = new WwisePlayBankData()
                        {
                            gameObject = gameObject,
                            wwise_bankName = bankName,
                            wwise_eventName = str_wise_eventName,
                            wwise_stateGroup = str_wwise_stateGroup,
                            wwise_state = str_wwise_state,
                            isBackGround = isBackMusic,
                        };
                        if (TKPluginAudioPlayDelegate.PlayWwiseBankFunc != null)
                        {
                            TKPluginAudioPlayDelegate.PlayWwiseBankFunc(m_wisePlayBankData);
                        }
                        // The Wwise branch needs both a bank name and an event name. The state
                        // group and state are passed as they are, even when empty.
                        Ended = true;
                    }
                }
            }//end if
        }
    }
}
