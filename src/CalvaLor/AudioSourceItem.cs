/*
 * Holds the state of one audio playback slot and the callbacks that finish a clip load. When a
 * clip arrives, OnAudioClipLoadCB plays it as a sound effect and OnBgAudioClipLoadCB installs it
 * as the manager's background music. Both do nothing once isForceStop is set or audioLoadedAsset
 * has been cleared, so a stop issued during loading holds. The background path also releases the
 * previous asset.
 */
using System;
using UnityEngine;
using WelviVio;

namespace CalvaLor
{
    public class AudioSourceItem
    {
        public AudioSource audioSource = null;
        public TKAudioPlayManagerType TKAudioPlayManagerType;
        public uint audioIdx = 0;
        public bool isForceStop = false;

        public string soundFileName = null;

        public bool isBackMusic = false;

        public LoadedAsset lastAudioLoadedAsset = null;                           //记录上一个AudioClip
        public LoadedAsset audioLoadedAsset = null;                               // LoadedAsset对象
        public Action<AudioSource> onPlayFinishCallback = null;                    //是否播放完成的事件回调

        public void OnAudioClipLoadCB(AudioClip audioClip, string assetName)
        {
            if (audioSource != null && audioClip != null)
            {
                // A cleared audioLoadedAsset or a forced stop means the request was cancelled
                // before the load finished, so the clip is dropped.
                if (!isForceStop && audioLoadedAsset != null)
                {
                    audioSource.clip = audioClip;
                    audioSource.Play();
                }
            }
        }

        public void OnBgAudioClipLoadCB(AudioClip audioClip, string assetName)
        {
            if (audioSource != null && audioClip != null && TKAudioPlayManager.instance != null)
            {
                if (!isForceStop && audioLoadedAsset != null)
                {
                    TKAudioPlayManager.instance.backMusic = audioClip;
                   
                    if (TKAudioPlayManager.instance.canPlayBackMusic)
                    {
                        // Restarts only when idle or when a track with a different clip name is
                        // playing, so loading the same music again does not restart it.
                        if (!audioSource.isPlaying)
                        {
                            audioSource.clip = TKAudioPlayManager.instance.backMusic;
                            audioSource.volume = 1.0f; 
                            audioSource.Play();
                        }
                        else if (audioSource.clip.name != TKAudioPlayManager.instance.backMusic.name)
                        {
                            audioSource.clip = TKAudioPlayManager.instance.backMusic;
                            audioSource.volume = 1.0f;
                            audioSource.Play();
                        }
                    }
                    
                    // The old asset is released only when it differs from the current one, so
                    // reloading the same asset keeps its reference.
                    if (lastAudioLoadedAsset != null && lastAudioLoadedAsset != audioLoadedAsset)
                    { 
                        ExtendRefCounter.Release(lastAudioLoadedAsset);
                    }
                }
            }
        }
    }
}
