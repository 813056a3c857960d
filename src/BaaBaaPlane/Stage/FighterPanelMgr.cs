/*
 * Drives the fighter selection screen, a PageView with one FighterPagePlayer per page. A page
 * change focuses that page's player and redraws the board, buttons, stars, name and description
 * through coroutines. A drag hides the stars and description. The handles of the show, hide and
 * update coroutines let each transition stop the one still pending, so only the latest finishes.
 * Buttons spend gold to unlock or level up a fighter, or start an in-app purchase whose success
 * event unlocks the fighter on page 2. The purchase event is subscribed in Start and released in
 * OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using Spine.Unity;
using CalvaLor;
using WelviVio;
using UnityEngine;
using UnityEngine.UI;

namespace BaaBaaPlane.Stage
{
    public class FighterPanelMgr : MonoBehaviour
    {
        public Button fightBtn;
        public Button goldUnlockBtn;
        public Button iapUnlockBtn;
        public Button levelUpBtn;
        public Button restoreBtn;
        public Text levelUpGolds;
        public PageView pageView;
        public GameObjectList pageViewPages;
        public SkeletonGraphic fighterBoard;
        public GameObjectList starRoot;
        public Text fighterName;
        public Text fighterDescription;
        public SkeletonGraphic descriptionBoard;
        public NTween.TweenAlpha descriptionAnim;
        public GameObject maxLevelTips;
        public GameObjectList fighterNames;

        /// <summary>
        /// Index of the page last reported by OnPageChanged. Every handler takes the focused player
        /// from pageViewPages at this index.
        /// </summary>
        private int curPageIndex = 0;
        /// <summary>
        /// Copied in by FighterPanel. isEntryFromBalance enables the upgrade guide, and
        /// entryPageIndex -1 means open at the saved current player.
        /// </summary>
        public bool isEntryFromBalance=false;
        public int entryPageIndex = -1;
        /// <summary>
        /// Level-up costs. The row is playerIndex - 1 for fighters 1 to 5, and the column is the
        /// current playerClass - 1 for classes 1 to 4. Class 5 has no column because it is the top
        /// class.
        /// </summary>
        private int[,] levelUpNeedGolds;
        private List<string> fighterDescriptions;
        /// <summary>
        /// Kept so ShowDescription, HideDescription and OnBeginDraged can stop a transition that is
        /// still running when the user acts again.
        /// </summary>
        private Coroutine showDesCoroutine = null;
        private Coroutine hideDesCoroutine = null;
        private Coroutine updateUICoroutine = null;

        public GameObject guidUpgradeLayer;  //引导升级的layer

        private void Start()
        {
            levelUpNeedGolds = new int[,]
            {
                {200, 500, 1000, 2000},
                {200, 600, 1200, 3000},
                {500, 1000, 2000, 6000},
                {300, 800, 2000, 4000},
                {500, 1000, 3000, 6000},
            };
            fighterDescriptions = new List<string>
            {
                I2.Loc.ScriptLocalization.fighter_page_description_1,
                I2.Loc.ScriptLocalization.fighter_page_description_2,
                I2.Loc.ScriptLocalization.fighter_page_description_3,
                I2.Loc.ScriptLocalization.fighter_page_description_4,
                I2.Loc.ScriptLocalization.fighter_page_description_5
            };
            // Paired with the removal in OnDestroy, so a destroyed panel gets no purchase
            // callbacks.
            Purchaser.Instance.PurchaseSuccessEvent += OnPurchaseSuccess;
            InitUI();
        }

        public void OnDestroy()
        {
            Purchaser.Instance.PurchaseSuccessEvent -= OnPurchaseSuccess;
        }

        private void InitUI()
        {
            fightBtn.onClick.AddListener(OnFightBtn);
            goldUnlockBtn.onClick.AddListener(OnGoldUnlockBtn);
            iapUnlockBtn.onClick.AddListener(OnIapUnlockBtn);
            levelUpBtn.onClick.AddListener(OnLevelUpBtn);
            restoreBtn.onClick.AddListener(OnRestoreBtn);
            // Assigned with =, so these replace any handlers already on the PageView.
            pageView.OnPageChanged = OnPageChanged;
            pageView.OnBeginDraged = OnBeginDraged;
            if (entryPageIndex >= 0)
            {
                pageView.pageTo(entryPageIndex);
            }
            else
            {
                // The saved player index is one-based (OnFightBtn stores curPageIndex + 1), hence
                // the - 1.
                pageView.pageTo(UserDataMgr.Instance.GetCurPlayerIndex() - 1);
            }

            // 显示引导升级的layer
            if (isEntryFromBalance)
            {
                if (!UserDataMgr.Instance.IsGuidedUpgrade())
                {
                    guidUpgradeLayer.SetActive(true);

                    // Moving the button to last sibling draws it above the guide layer and lets it
                    // receive clicks through the guide.
                    levelUpBtn.transform.SetAsLastSibling();
                }
            }

            // IAP没接入之前先不放恢复购买了
            restoreBtn.gameObject.SetActive(false);
        }

        private void OnFightBtn()
        {
            // Stored one-based, matching the - 1 used in InitUI.
            UserDataMgr.Instance.UpdateCurPlayerIndex(curPageIndex + 1);
            var levelSelectPanel = new LevelSelectionPanel(
                "prefab/level_selection",
                "level_selection_panel",
                "", true, false);
            levelSelectPanel.isBlurBackGround = false; // 增加了背景层后，这里如果也开blur，背景会暗一小段时间
            levelSelectPanel.show();
            Firebase.Analytics.FirebaseAnalytics.LogEvent("click_fighter_fight_btn");
        }

        private void OnGoldUnlockBtn()
        {
            // Unlocking with gold has a fixed cost of 2000. The unlock and the UI redraw run in
            // the OnPlayerUnlock coroutine.
            if (UserDataMgr.Instance.CheckUserGoldIsEnough(2000))
            {
                UserDataMgr.Instance.UpdateUserGold(-2000);
                var player = pageViewPages.GameObjectLst[curPageIndex].GetComponentInChildren<FighterPagePlayer>();
                StartCoroutine(OnPlayerUnlock(player));
                UIOverlay.Instance.ShowCommonTips(I2.Loc.ScriptLocalization.purchase_success, true);
            }
            else
            {
                // Not enough gold: shows the not-enough-gold dialog and passes GoToShop to it as a
                // callback.
                CalvaLor.Item.DefaultDialogUtils.ShowTxtDialog(
                    I2.Loc.ScriptLocalization.Confirm_Not_Enough_Gold,
                    true,
                    GoToShop,
                    null,
                    true,
                    true,
                    false);
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent("click_gold_unlock_fighter2_btn");
        }

        private void OnIapUnlockBtn()
        {
            // Only starts the purchase. The fighter is unlocked later in OnPurchaseSuccess.
            Purchaser.Instance.Buy(Purchaser.kProductIDFighter3);
            Firebase.Analytics.FirebaseAnalytics.LogEvent("click_buy_fighter3_btn");
        }

        /// <summary>
        /// Unlocks the player, then runs UpdateUI as a nested coroutine so the board switches from
        /// the locked to the unlocked layout.
        /// </summary>
        private IEnumerator OnPlayerUnlock(FighterPagePlayer player)
        {
            player.OnPlayerUnlock();
            yield return UpdateUI(player);
        }

        private void OnLevelUpBtn()
        {
            // 引导升级后 继续游戏前 屏蔽玩家升级按钮是否禁用的提示 
            var isGuideUpgrade = false;
            // An active guide layer means this is the guided click. It closes the guide and
            // records that the guide is done.
            if (guidUpgradeLayer.activeSelf)
            {
                guidUpgradeLayer.SetActive(false);
                UserDataMgr.Instance.SetGuidedUpgrade();
                isGuideUpgrade = true;
            }

            var player = pageViewPages.GameObjectLst[curPageIndex].GetComponentInChildren<FighterPagePlayer>();
            // Example: fighter 2 at class 3 costs levelUpNeedGolds[1, 2] = 1200.
            var needGolds = levelUpNeedGolds[player.playerIndex - 1, player.playerClass - 1];
            if (UserDataMgr.Instance.CheckUserGoldIsEnough(needGolds))
            {
                UserDataMgr.Instance.UpdateUserGold(-needGolds);
                StartCoroutine(OnPlayerLevelUp(player));
            }
            else if (isGuideUpgrade && needGolds == levelUpNeedGolds[0, 0])
            {
                var userGolds = UserDataMgr.Instance.GetUserGold();
                if (userGolds <= needGolds)
                {
                    UserDataMgr.Instance.UpdateUserGold(-userGolds);
                }

                StartCoroutine(OnPlayerLevelUp(player));
            }
            else
            {
                CalvaLor.Item.DefaultDialogUtils.ShowTxtDialog(
                    I2.Loc.ScriptLocalization.Confirm_Not_Enough_Gold,
                    true,
                    GoToShop,
                    null,
                    true,
                    true,
                    false);
            }
            Firebase.Analytics.FirebaseAnalytics.LogEvent("click_level_up_btn");
        }

        private void OnRestoreBtn()
        {
            Purchaser.Instance.RestorePurchases();
            Firebase.Analytics.FirebaseAnalytics.LogEvent("click_fighter_restore_btn");
        }

        private void GoToShop()
        {
            var shopPanel = new ShopPanel(
                "prefab/main",
                "shop_panel",
                "", true, false);
            shopPanel.isBlurBackGround = true;
            shopPanel.show();
        }

        private IEnumerator OnPlayerLevelUp(FighterPagePlayer player)
        {
            CalvaLor.TKAudioPlayManager.instance.Play("audio|level_up",
                WelviVio.TKAudioPlayManagerType.ONCE, false, null);
            // Both buttons stay disabled for the animation, so no second level-up or fight can
            // start until the stars are updated.
            levelUpBtn.interactable = fightBtn.interactable = false;
            fighterBoard.AnimationState.SetAnimation(0, "ac_5", false);
            // ac_1 loops after a 1.07 s delay, just before the 1.1 s wait below ends.
            fighterBoard.AnimationState.AddAnimation(0, "ac_1", true, 1.07f);
            player.OnPlayerlevelUp();
            yield return new WaitForSeconds(1.1f);
            // A swipe during the animation has already drawn the new page, so the stars and the
            // cost are updated only while the upgraded fighter is still shown.
            if (pageViewPages.GameObjectLst[curPageIndex].GetComponentInChildren<FighterPagePlayer>() == player)
            {
                setStarCount(player.playerClass, true);
                // Class 5 is the top class, so the level-up button gives way to the max-level tip.
                // Otherwise the label shows the next cost.
                if (player.playerClass >= 5)
                {
                    levelUpBtn.gameObject.SetActive(false);
                    maxLevelTips.SetActive(true);
                }
                else
                {
                    updateLevelUpNeedGolds();
                }
            }

            levelUpBtn.interactable = fightBtn.interactable = true;
        }

        /// <summary>
        /// Stops every page's player from shooting and picks the current page's player. An unlocked
        /// fighter's board plays ac_2 and its stars hide until the next UpdateUI.
        /// </summary>
        private void OnBeginDraged()
        {
            FighterPagePlayer player = null;
            for (int i = 0; i < pageViewPages.GameObjectLst.Count; ++i)
            {
                var p = pageViewPages.GameObjectLst[i].GetComponentInChildren<FighterPagePlayer>();
                p.StopShoot();
                if (curPageIndex == i)
                {
                    player = p;
                }
            }

            if (player.playerClass > 0)
            {
                fighterBoard.AnimationState.SetAnimation(0, "ac_2", false);
                starRoot.gameObject.SetActive(false);
            }

            // A page change shortly before may still be about to show the stars and description.
            if (updateUICoroutine != null)
            {
                StopCoroutine(updateUICoroutine);
            }

            // HideDescription stops any running ShowDescription before hiding.
            hideDesCoroutine = StartCoroutine(HideDescription());
        }

        /// <summary>
        /// Gives focus to the player on the new page and takes it from all others, then redraws the
        /// UI for the focused player.
        /// </summary>
        private void OnPageChanged(int pageIndex)
        {
            curPageIndex = pageIndex;
            FighterPagePlayer focusPlayer = null;
            for (int i = 0; i < pageViewPages.GameObjectLst.Count; ++i)
            {
                var player = pageViewPages.GameObjectLst[i].GetComponentInChildren<FighterPagePlayer>();
                if (i == pageIndex)
                {
                    player.OnFocusChange(true);
                    focusPlayer = player;
                }
                else
                {
                    player.OnFocusChange(false);
                }
            }

            // The handle is kept so a drag that starts within the 0.34 s delay can stop the
            // update.
            updateUICoroutine = StartCoroutine(UpdateUI(focusPlayer));
        }

        private IEnumerator UpdateUI(FighterPagePlayer focusPlayer)
        {
            // Resets the pose and clears the tracks, so no animation from the previous fighter
            // carries over.
            fighterBoard.Skeleton.SetToSetupPose();
            fighterBoard.AnimationState.ClearTracks();

            // Class 0 means locked. Fighter 2 is offered a gold unlock and fighter 3 an IAP
            // unlock; other locked fighters show neither button.
            if (focusPlayer.playerClass < 1)
            {
                fighterBoard.AnimationState.SetAnimation(0, "ac_4", true);
                goldUnlockBtn.gameObject.SetActive(focusPlayer.playerIndex == 2);
                iapUnlockBtn.gameObject.SetActive(focusPlayer.playerIndex == 3);
                fightBtn.gameObject.SetActive(false);
                levelUpBtn.gameObject.SetActive(false);
                starRoot.gameObject.SetActive(false);
                maxLevelTips.SetActive(false);
            }
            else
            {
                fighterBoard.AnimationState.SetAnimation(0, "ac_3", false);
                fighterBoard.AnimationState.AddAnimation(0, "ac_1", true, 0.34f);
                goldUnlockBtn.gameObject.SetActive(false);
                iapUnlockBtn.gameObject.SetActive(false);
                fightBtn.gameObject.SetActive(true);
                fightBtn.interactable = true;
                if (focusPlayer.playerClass < 5)
                {
                    levelUpBtn.gameObject.SetActive(true);
                    levelUpBtn.interactable = true;
                    maxLevelTips.SetActive(false);
                    updateLevelUpNeedGolds();
                }
                else
                {
                    levelUpBtn.gameObject.SetActive(false);
                    maxLevelTips.SetActive(true);
                }

                // The stars appear after 0.34 s, when ac_3 gives way to the queued ac_1.
                yield return new WaitForSeconds(0.34f);
                setStarCount(focusPlayer.playerClass, false);
                starRoot.gameObject.SetActive(true);
            }

            // Only the name entry at playerIndex - 1 stays active.
            for (int i = 0; i < fighterNames.GameObjectLst.Count; ++i)
            {
                if (i == focusPlayer.playerIndex - 1)
                {
                    fighterNames.GameObjectLst[i].SetActive(true);
                }
                else
                {
                    fighterNames.GameObjectLst[i].SetActive(false);
                }
            }

            // A locked fighter reaches this at once; an unlocked one only after the 0.34 s wait.
            showDesCoroutine = StartCoroutine(ShowDescription(focusPlayer.playerIndex));
        }

        private IEnumerator ShowDescription(int fighterIndex)
        {
            // The hide coroutine is stopped first, or its final SetActive(false) would close the
            // board after it reopens.
            if (hideDesCoroutine != null)
            {
                StopCoroutine(hideDesCoroutine);
            }

            descriptionBoard.gameObject.SetActive(true);
            descriptionBoard.AnimationState.SetAnimation(0, "animation", false);
            // The text fades in after the board's 0.533 s animation. The text is set one frame
            // after the fade starts.
            yield return new WaitForSeconds(0.533f);
            descriptionAnim.gameObject.SetActive(true);
            descriptionAnim.ResetToBeginning();
            descriptionAnim.PlayForward();
            yield return null;
            fighterDescription.text = fighterDescriptions[fighterIndex - 1];
        }

        /// <summary>
        /// Mirrors ShowDescription: it stops the show coroutine, fades out the text, plays the
        /// closing animation and deactivates the board after 0.367 s.
        /// </summary>
        private IEnumerator HideDescription()
        {
            if (showDesCoroutine != null)
            {
                StopCoroutine(showDesCoroutine);
            }

            descriptionAnim.gameObject.SetActive(false);
            descriptionBoard.AnimationState.SetAnimation(0, "animation2", false);
            yield return new WaitForSeconds(0.367f);
            descriptionBoard.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the first count stars and hides the rest. With isNeedLastAnim the newest star
        /// replays its scale tween. Example: count 3 shows stars 0, 1 and 2 and animates star 2.
        /// </summary>
        private void setStarCount(int count, bool isNeedLastAnim)
        {
            for (int i = 0; i < starRoot.GameObjectLst.Count; ++i)
            {
                var star = starRoot.GameObjectLst[i];

                if (i < count)
                {
                    //最后一个星星需要播放动画
                    if (isNeedLastAnim && i == count - 1)
                    {
                        var tweenScale = star.GetComponent<NTween.TweenScale>();
                        tweenScale.enabled = true;
                        tweenScale.ResetToBeginning();
                        tweenScale.PlayForward();
                    }

                    star.SetActive(true);
                }
                else
                {
                    star.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Callers use this only for classes 1 to 4, the only columns in levelUpNeedGolds.
        /// </summary>
        private void updateLevelUpNeedGolds()
        {
            var player = pageViewPages.GameObjectLst[curPageIndex].GetComponentInChildren<FighterPagePlayer>();

            var needGolds = levelUpNeedGolds[player.playerIndex - 1, player.playerClass - 1];
            levelUpGolds.text = needGolds + "";
        }

        private void OnPurchaseSuccess(string productID)
        {
            // The purchase unlocks the fighter only while page 2 is shown; otherwise the event is
            // ignored here.
            if (productID == Purchaser.kProductIDFighter3 && curPageIndex == 2)
            {
                var player = pageViewPages.GameObjectLst[2].GetComponentInChildren<FighterPagePlayer>();
                StartCoroutine(OnPlayerUnlock(player));

                UIOverlay.Instance.ShowCommonTips(I2.Loc.ScriptLocalization.purchase_success, true);
                // The event name is "purchase_success" followed directly by the product id.
                Firebase.Analytics.FirebaseAnalytics.LogEvent("purchase_success" + productID);
            }
        }
    }
}
