/*
 * Start wires each language button to a fixed code from 1 to 12. OnLanguageBtn maps the code to a
 * language name and sets I2's LocalizationManager.CurrentLanguage. It then logs the click and
 * starts OnFinish. OnFinish waits a frame, shows a confirmation tip and disposes the pop layout
 * that holds this panel. A code outside 1 to 12 changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using I2.Loc;

public class LanguageSettingPanel : MonoBehaviour
{
    public Button hanBtn;
    public Button han2Btn;
    public Button jpBtn;
    public Button koBtn;
    public Button enBtn;
    public Button esBtn;
    public Button arBtn;
    public Button hiBtn;
    public Button frBtn;
    public Button ptBtn;
    public Button ruBtn;
    public Button msBtn;


    void Start()
    {
        // Each lambda passes a constant code that must match a case in OnLanguageBtn.
        hanBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(1);
        });

        han2Btn.onClick.AddListener(() =>
        {
            OnLanguageBtn(2);
        });

        jpBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(3);
        });

        koBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(4);
        });
        
        enBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(5);
        });
        
        esBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(6);
        });
        
        arBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(7);
        });
        
        hiBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(8);
        });
        
        frBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(9);
        });
        
        ptBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(10);
        });
        
        ruBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(11);
        });
        
        msBtn.onClick.AddListener(() =>
        {
            OnLanguageBtn(12);
        });
    }

    private void OnLanguageBtn(int languageCode)
    {
        // The strings are language names, and I2 looks up the language by this name.
        switch (languageCode)
        {
            case 1:
                LocalizationManager.CurrentLanguage = "简体中文";
                break;
            case 2:
                LocalizationManager.CurrentLanguage = "繁体中文";
                break;
            case 3:
                LocalizationManager.CurrentLanguage = "日语";
                break;
            case 4:
                LocalizationManager.CurrentLanguage = "韩语";
                break;
            case 5:
                LocalizationManager.CurrentLanguage = "英语";
                break;
            case 6:
                LocalizationManager.CurrentLanguage = "西班牙语";
                break;
            case 7:
                LocalizationManager.CurrentLanguage = "阿拉伯语";
                break;
            case 8:
                LocalizationManager.CurrentLanguage = "印地语";
                break;
            case 9:
                LocalizationManager.CurrentLanguage = "法语";
                break;
            case 10:
                LocalizationManager.CurrentLanguage = "葡萄牙语";
                break;
            case 11:
                LocalizationManager.CurrentLanguage = "俄语";
                break;
            case 12:
                LocalizationManager.CurrentLanguage = "马来语";
                break;
            default:
                // An unknown code returns early, with no log and no close.
                return;
        }
        Firebase.Analytics.FirebaseAnalytics.LogEvent("click_language_item_btn");
        StartCoroutine(OnFinish());
    }

    private IEnumerator OnFinish()
    {
        yield return null;
        CalvaLor.UIOverlay.Instance.ShowCommonTips(I2.Loc.ScriptLocalization.setting_set_language_tips, true);
        // Needs a PopLayoutHolder on the same GameObject; disposing its PopLayout closes this
        // panel.
        this.gameObject.GetComponent<CalvaLor.Item.PopLayoutHolder>().GetPopLayout().dispose();
    }
}
