/*
 * Drives the in-game HUD. Awake registers the panel on GameLogic.current. Unless a crossing entry
 * is under way, Start calls Entry, which wires the pause and bomb buttons, keeps the score label's
 * design-time text as a prefix, fills the labels and fades the panel in. During a crossing nothing
 * here calls Entry, so the buttons and labels stay unset until it is called. Other code pushes
 * values through the Update methods. Pausing sets the time scale to 0 and opens a pause panel,
 * including when the app loses focus or is paused during a GameStage; OnDestroy sets the scale
 * back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using NTween;
using CalvaLor;
using BaaBaaPlane;
using Firebase.Analytics;

namespace BaaBaaPlane.Stage
{
    public class GamePanel : MonoBehaviour
    {
        public Button pauseBtn;             //暂停按钮
        public BombBtn bombBtn;
        public Text curScoreTxt;            //显示分数
        public Text curCoinTxt;             //钻石的数量
        public Text curHpTxt;               //扣血

        public Transform gamePiaoFenRoot;
        public ExternalPrefab loseHpAnim;
        public CanvasGroup normalUIRoot;
        public BossBalanceUI bossBalanceUI;
        public TweenAlpha fadeInAnim;

        private string localizedSocreStr;

        void Awake()
        {
            // Set in Awake so the reference exists before other scripts' Start methods look for
            // it.
            GameLogic.current.gamePanel = this;
        }

        #region 运行时函数
        
        private void OnDestroy()
        {
            // Leaving the scene while paused would otherwise keep time frozen at 0 afterwards.
            Time.timeScale = 1f;
        }

        void Start()
        {
            if (!GameLogic.current.levelMgr.isCrossingEntry)
                Entry();
        }

        /// <summary>
        /// 过场完成进入游戏界面
        /// </summary>
        public void Entry()
        {
            this.InitUI();
            this.fadeInAnim.enabled = true;
        }

        /// <summary>
        /// 初始化游戏UI
        /// </summary>
        public void InitUI()
        {
            this.pauseBtn.onClick.AddListener(OnPauseBtn);
            bombBtn.GetComponent<Button>().onClick.AddListener(OnBombBtn);
            // The label's authored text becomes the score prefix, so InitUI is meant to run once;
            // a second run would take the already extended text as the prefix and add the
            // listeners again.
            this.localizedSocreStr = this.curScoreTxt.text;
            this.curScoreTxt.text = this.localizedSocreStr + 0;
            this.curCoinTxt.text = string.Empty + 0;
            var curPlayer = GameLogic.current.playerMgr.GetPlayer().GetComponent<Player>();
            if (!Setting.IsLeftSide)
            {
                //切换炸弹按钮
                var bombBtnLocalPos = bombBtn.transform.localPosition;
                // On the right-hand layout the button is mirrored by negating local x, e.g. x =
                // -300 becomes 300; the two-argument Vector3 sets z to 0.
                bombBtn.transform.localPosition = new Vector3(-bombBtnLocalPos.x, bombBtnLocalPos.y);
            }
            // The player's HP is read once here; later changes arrive through UpdateCurHp.
            UpdateCurHp(curPlayer.curHp);
            UpdateCurScore(0);
            UpdateCurCoin(0);
        }

        public void OnPauseBtn()
        {
            // A time scale of 0 halts time-scaled updates and timers until something sets it back;
            // the focus and pause handlers below use this value to tell whether the game is
            // already paused.
            Time.timeScale = 0f;
            PausePanel panel = new PausePanel("prefab/game", "pause_panel", string.Empty, true, false);
            panel.show();
            FirebaseAnalytics.LogEvent("click_pause_btn");
        }

        void OnBombBtn()
        {
            FirebaseAnalytics.LogEvent("click_bomb_btn");
            bombBtn.OnUseBomb();
        }
        #endregion

        #region 供外部调用的函数
        /// <summary>
        /// 更新当前分数
        /// </summary>
        public void UpdateCurScore(int curSocre)
        {
            // The value is always shown after the prefix and ": ", e.g. "Score: 120" when the
            // prefix is "Score".
            this.curScoreTxt.text = this.localizedSocreStr + ": " + curSocre;
        }

        /// <summary>
        /// 更新当前钻石数量
        /// </summary>
        public void UpdateCurCoin(int curCoin)
        {
            this.curCoinTxt.text = string.Empty + curCoin;
        }

        /// <summary>
        /// 更新当前血量
        /// </summary>
        public void UpdateCurHp(int hpCount)
        {
            // Negative HP is shown as zero, e.g. -2 gives "x0".
            if (hpCount < 0) 
            {
                hpCount = 0;
            }
            this.curHpTxt.text = "x"+ hpCount;
        }

        /// <summary>
        /// 掉血动效
        /// </summary>
        public void OnLoseHp()
        {
            loseHpAnim.gameObject.SetActive(true);
            loseHpAnim.DestroyPrefab();
            loseHpAnim.CheckInstance();
        }

        void OnApplicationFocus(bool focusStatus)
        {
            Debug.Log("GamePanel OnApplicationFocus: " + focusStatus);
            var stage = GameUtil.GetCurrentStage();
            if (stage is GameStage) 
            {
                // Only a running game, with the time scale exactly 1, is paused, so losing focus
                // while the pause panel is open does not open a second one.
                if (focusStatus == false && Time.timeScale == 1f)
                {
                    OnPauseBtn();
                }
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            Debug.Log("GamePanel OnApplicationPause: " + pauseStatus);
            var stage = GameUtil.GetCurrentStage();
            if (stage is GameStage)
            {
                // Same guard as the focus handler: when a platform reports both focus loss and
                // pause, the first call sets the scale to 0 and the second is skipped.
                if (pauseStatus == true && Time.timeScale == 1f)
                {
                    OnPauseBtn();
                }
            }
        }

        #endregion
    }
}
