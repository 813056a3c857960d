/*
 * Sets up paired open/close state buttons from the stored Setting values. Each click swaps the
 * visible button of its pair, updates Setting, saves it and logs an analytics event. The audio
 * toggle sets Music and Sound together and turns TKAudioPlayManager playback on or off. Turning
 * vibration on vibrates once, and the language button opens a popup.
 */
using UnityEngine;
using UnityEngine.UI;
using BaaBaaPlane;
using Firebase.Analytics;
using CalvaLor;

public class SettingPanel : MonoBehaviour
{
    public Button audioOpenStateBtn;

    public Button audioCloseStateBtn;

    public Button vibrationOpenStateBtn;

    public Button vibrationCloseStateBtn;

    public Button leftStateBtn;

    public Button rightStateBtn;

    public Button languageBtn;

    // Use this for initialization
    void Start()
    {
        // Only the matching button of each pair is activated here. The other keeps its prefab
        // state, so both must start inactive.
        if (BaaBaaPlane.Setting.Music)
        {
            audioOpenStateBtn.gameObject.SetActive(true);
        }
        else
        {
            audioCloseStateBtn.gameObject.SetActive(true);
        }

        if (BaaBaaPlane.Setting.Vibration)
        {
            vibrationOpenStateBtn.gameObject.SetActive(true);
        }
        else
        {
            vibrationCloseStateBtn.gameObject.SetActive(true);
        }

        if (BaaBaaPlane.Setting.IsLeftSide)
        {
            leftStateBtn.gameObject.SetActive(true);
        }
        else
        {
            rightStateBtn.gameObject.SetActive(true);
        }

        // The listeners cross over: clicking the visible "open" button turns the setting off, and
        // clicking the "close" button turns it on.
        audioOpenStateBtn.onClick.AddListener(OnAudioClose);
        audioCloseStateBtn.onClick.AddListener(OnAudioOpen);

        vibrationOpenStateBtn.onClick.AddListener(OnVibrationClose);
        vibrationCloseStateBtn.onClick.AddListener(OnVibrationOpen);

        leftStateBtn.onClick.AddListener(OnChangeRight);
        rightStateBtn.onClick.AddListener(OnChangeLeft);

        languageBtn.onClick.AddListener(OnLanguageBtn);
    }

    void OnAudioOpen()
    {
        audioOpenStateBtn.gameObject.SetActive(true);
        audioCloseStateBtn.gameObject.SetActive(false);
        // One toggle drives both Music and Sound, so they never differ after it is used.
        BaaBaaPlane.Setting.Music = true;
        BaaBaaPlane.Setting.Sound = true;

        // Every handler saves right after changing Setting, so each toggle is stored on its own.
        Setting.Save();

        TKAudioPlayManager.instance.canPlayBackMusic = true;
        // Background music restarts from the manager's stored backMusicName, and a click sound
        // plays once as feedback that audio is back.
        TKAudioPlayManager.instance.PlayBackMusic(TKAudioPlayManager.instance.backMusicName, WelviVio.TKAudioPlayManagerType.LOOP);

        TKAudioPlayManager.instance.canPlayEffectMusic = true;
        TKAudioPlayManager.instance.Play("audio|click", WelviVio.TKAudioPlayManagerType.ONCE, false, null);

        FirebaseAnalytics.LogEvent("click_audio_open_btn");
    }

    void OnAudioClose()
    {
        audioOpenStateBtn.gameObject.SetActive(false);
        audioCloseStateBtn.gameObject.SetActive(true);
        BaaBaaPlane.Setting.Music = false;
        BaaBaaPlane.Setting.Sound = false;

        Setting.Save();

        // Both playback flags are cleared and the background music is stopped, but no click sound
        // plays when audio turns off.
        TKAudioPlayManager.instance.canPlayBackMusic = false;
        TKAudioPlayManager.instance.canPlayEffectMusic = false;
        TKAudioPlayManager.instance.StopBackMusic();

        FirebaseAnalytics.LogEvent("click_audio_close_btn");
    }

    void OnVibrationOpen()
    {
        vibrationOpenStateBtn.gameObject.SetActive(true);
        vibrationCloseStateBtn.gameObject.SetActive(false);
        BaaBaaPlane.Setting.Vibration = true;

        Setting.Save();
        // The device vibrates only when vibration is turned on, as immediate feedback.
        Handheld.Vibrate();

        FirebaseAnalytics.LogEvent("click_vibration_open_btn");
    }

    void OnVibrationClose()
    {
        vibrationOpenStateBtn.gameObject.SetActive(false);
        vibrationCloseStateBtn.gameObject.SetActive(true);
        BaaBaaPlane.Setting.Vibration = false;

        Setting.Save();

        FirebaseAnalytics.LogEvent("click_vibration_close_btn");
    }

    void OnChangeRight()
    {
        leftStateBtn.gameObject.SetActive(false);
        rightStateBtn.gameObject.SetActive(true);
        BaaBaaPlane.Setting.IsLeftSide = false;

        Setting.Save();
        FirebaseAnalytics.LogEvent("click_right_hand_btn");
    }

    void OnChangeLeft()
    {
        leftStateBtn.gameObject.SetActive(true);
        rightStateBtn.gameObject.SetActive(false);
        BaaBaaPlane.Setting.IsLeftSide = true;

        Setting.Save();
        FirebaseAnalytics.LogEvent("click_left_hand_btn");
    }

    void OnLanguageBtn()
    {
        // Opens the language selection popup over a blurred background.
        var tPopLayout = new CalvaLor.Item.PopLayout("prefab/main", "language_setting_panel", string.Empty, false, true);

        tPopLayout.isBlurBackGround = true;
        tPopLayout.show();

        FirebaseAnalytics.LogEvent("click_language_btn");
    }


}
