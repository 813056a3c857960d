/*
 * Plays a one-shot sound when this object is clicked, through the static hooks in
 * TKPluginAudioPlayDelegate. A click is ignored if the pressed object carries a Button that is not
 * interactable. Otherwise ClickPlayAudioSource plays the AudioClip once, or, when there is no
 * clip, sends a Wwise bank and event as non-background data.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace WelviVio
{
    public class ClickAudioPlay : MonoBehaviour, IPointerClickHandler
    {
        public AudioClip audioClip;

        public string bankName = string.Empty;
        public string str_wise_eventName = string.Empty;
        public string str_wwise_stateGroup = string.Empty;
        public string str_wwise_state = string.Empty;
        
        [HideInInspector]
        public string audioAssetBundlePath = string.Empty;
        
        //按钮事件触发播放
        public void OnPointerClick(PointerEventData eventData)
        {
            // Only a Button on pointerPress itself is checked. A press on an object without a
            // Button, or a click with no pressed object, always plays.
            if (eventData.pointerPress != null)
            {
                Button pointButton = eventData.pointerPress.GetComponent<Button>();
                if (pointButton != null && pointButton.interactable == false)
                {
                    return;
                }
            }
            ClickPlayAudioSource();
        }

        /// <summary>
        /// This method can also be called directly. With no clip and an empty bank or event name it
        /// does nothing, and exceptions from the clip hook are swallowed.
        /// </summary>
        public void ClickPlayAudioSource()
        {
            //音乐播放
            if (audioClip != null)
            {
                try
                {
                    if (TKPluginAudioPlayDelegate.PlayAudioClipFunc != null)
                    {
                        TKPluginAudioPlayDelegate.PlayAudioClipFunc(audioClip,TKAudioPlayManagerType.ONCE, false, null);    
                    }
                }
                catch (Exception)
                {
                   
                }
            }
            else if (bankName.Length > 0 && str_wise_eventName.Length > 0)
            {
                WwisePlayBankData m_wisePlayBankData = new WwisePlayBankData()
                {
                    gameObject = gameObject,
                    wwise_bankName = bankName,
                    wwise_eventName = str_wise_eventName,
                    wwise_stateGroup = str_wwise_stateGroup,
                    wwise_state = str_wwise_state,
                    isBackGround = false,
                };
                //脚本加载WisePlayBank
                if (TKPluginAudioPlayDelegate.PlayWwiseBankFunc != null)
                {
                    TKPluginAudioPlayDelegate.PlayWwiseBankFunc(m_wisePlayBankData);
                }
            }
        }
    }
}
