using UnityEngine;
using UnityEngine.UI;
using BaaBaaPlane;

/// <summary>
/// 过关结算: shows the level passed, the boss time and the best time of that boss, which it keeps
/// when beaten.
/// </summary>
public class BossBalanceUI : MonoBehaviour
{
    public Text levelTxt;
    public Text passTimeTxt;
    public Text bestTimeTxt;

    private static readonly string[] bestTimeKeys =
    {
        UserDefaults.Boss1_Best_Time, UserDefaults.Boss2_Best_Time, UserDefaults.Boss3_Best_Time, UserDefaults.Boss4_Best_Time,
        UserDefaults.Boss5_Best_Time, UserDefaults.Boss6_Best_Time, UserDefaults.Boss7_Best_Time, UserDefaults.Boss8_Best_Time,
    };

    public void Show(int levelIndex)
    {
        float passTime = UserDataMgr.Instance.curBossPassTime;
        string key = bestTimeKeys[levelIndex - 1];
        float bestTime = PlayerPrefs.GetFloat(key);
        // No best time is saved as 0.
        if (bestTime <= 0f || passTime < bestTime)
        {
            bestTime = passTime;
            PlayerPrefs.SetFloat(key, bestTime);
            PlayerPrefs.Save();
        }

        levelTxt.text = levelIndex + string.Empty;
        passTimeTxt.text = passTime.ToString("F1") + "s";
        bestTimeTxt.text = bestTime.ToString("F1") + "s";
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
