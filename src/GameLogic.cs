using System.Collections;
using UnityEngine;
using CalvaLor;
using WelviVio;
using BaaBaaPlane;
using BaaBaaPlane.Stage;
using BaaBaaPlane.ResConfig;

/// <summary>
/// 游戏逻辑: the run's roots, prefabs and managers, its score and coins, the revive offer, and the
/// end of the run back to the main screen.
/// </summary>
public class GameLogic : MonoBehaviour
{
    public static GameLogic current;

    public GamePanel gamePanel { get; set; }

    public LevelMgr levelMgr;
    public PlayerMgr playerMgr;
    public CrossingMgr crossingMgr;
    public CameraShake cameraShake;

    public Transform bgRoot;
    public Transform bombRoot;
    public Transform enemyRoot;
    public Transform enemyBulletRoot;
    public Transform playerBulletsRoot;
    public Transform playerRoot;
    public Transform dropGoldRoot;
    public Transform dropItemRoot;

    public GameObject dropGoldPrefab;
    public GameObject dropGoldBigPrefab;
    public GameObject piaoFenPrefab;

    private int curScore;
    private int curCoin;
    private bool isGameEnd;

    void Awake()
    {
        current = this;
    }

    void OnDestroy()
    {
        if (current == this)
        {
            current = null;
        }
    }

    public void AddScore(int score)
    {
        curScore += score;
        gamePanel.UpdateCurScore(curScore);
    }

    public void AddCoin(int coin)
    {
        curCoin += coin;
        gamePanel.UpdateCurCoin(curCoin);
    }

    public void ShakeCamera(float duration, float amount)
    {
        if (cameraShake != null)
        {
            cameraShake.shakeAmount = amount;
            cameraShake.Shake = duration;
        }
    }

    /// <summary>
    /// The game stops while the revive panel is open; with no revive left the run ends.
    /// </summary>
    public void OnPlayerNoHp(Player player)
    {
        if (player.reviveCountUsed < player.validReviveCount)
        {
            Time.timeScale = 0f;
            RevivePanel panel = new RevivePanel("prefab/game", "revive_panel", string.Empty, true, false);
            panel.player = player;
            panel.show();
        }
        else
        {
            OnGameEnd(1f);
        }
    }

    /// <summary>
    /// Ends the run once: the coins go to the saved gold, a higher score is kept as the best, the
    /// owed ad plays, and after delay seconds the main screen comes back.
    /// </summary>
    public void OnGameEnd(float delay)
    {
        if (isGameEnd)
        {
            return;
        }
        isGameEnd = true;

        UserDataMgr.Instance.UpdateUserGold(curCoin);
        if (curScore > PlayerPrefs.GetInt(UserDefaults.User_Best_Score))
        {
            PlayerPrefs.SetInt(UserDefaults.User_Best_Score, curScore);
            PlayerPrefs.Save();
        }

        if (UserDataMgr.Instance.isPlayRewardOnGameEnd)
        {
            UserDataMgr.Instance.isPlayRewardOnGameEnd = false;
            AdMgr.Instance.ShowRewardAd();
        }

        StartCoroutine(BackToMain(delay));
    }

    IEnumerator BackToMain(float delay)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        SystemManager.showStage<MainStage>(StageRepository.MainStage.SceneName, true);
    }
}
