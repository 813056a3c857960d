/*
 * Level button on the selection map. It greys itself when locked and dims while pressed. When
 * clicked, it opens a gold/ad cost popup, starts the level directly or shows a tip. Start caches
 * the SkeletonGraphic, or the Image for coming-soon buttons, and every color change picks between
 * them by isComeSoon. Press and release animate the tint through two coroutines, and each stops
 * the other before starting. Presses and clicks are ignored while the button's world y is at or
 * below minClickPos.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;
using BaaBaaPlane;
using Env = BaaBaaPlane.Env;
using CalvaLor;
using BaaBaaPlane.Stage;
using BaaBaaPlane.ResConfig;
using Firebase.Analytics;
using System.Collections;
using I2.Loc;

public class LevelSelectBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    public int levelIndex;
    public Image lockIcon;

    public GameObject roadOpened;
    public GameObject roadLocked;

    public bool isComeSoon;

    SkeletonGraphic skeletonGraphic;
    Image comeSoonImage;

    bool isUnlocked;

    /// <summary>
    /// World-space y threshold, compared with transform.position.y rather than the local position.
    /// </summary>
    float minClickPos = 150f;

    Coroutine changeToGray;
    Coroutine restoreColor;
    public Text lvText;

    void Start()
    {
        if (!isComeSoon)
        {
            skeletonGraphic = GetComponent<SkeletonGraphic>();
        }
        else
        {
            comeSoonImage = GetComponent<Image>();
        }

        // Read once in Start, so an unlock made while this button exists isn't reflected until the
        // button is created again.
        isUnlocked = UserDataMgr.Instance.CheckLevelIsUnlocked(levelIndex);

        if (isUnlocked)
        {
            if (roadOpened != null)
            {
                roadOpened.SetActive(true);
            }
        }
        else
        {
            if (roadLocked != null)
            {
                roadLocked.SetActive(true);
            }

            // Locked buttons are tinted grey at 130/255, and the level text goes darker at 90/255.
            // lockIcon and lvText may be null.
            var colorValue = (float)130 / 255f;

            if (!isComeSoon)
            {
                skeletonGraphic.color = new Color(colorValue, colorValue, colorValue);
            }
            else
            {
                comeSoonImage.color = new Color(colorValue, colorValue, colorValue);
            }
            if (lockIcon != null)
            {
                lockIcon.gameObject.SetActive(true);
                lockIcon.color = new Color(colorValue, colorValue, colorValue);
            }
            if (lvText != null)
            {
                lvText.color = new Color(90 / 255f, 90 / 255f, 90 / 255f);
            }
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Only unlocked buttons react. Any running tint coroutine is stopped first, so the two
        // never fight over the color.
        if (gameObject.transform.position.y <= minClickPos) return;

        if (isUnlocked)
        {
            if (changeToGray != null)
            {
                StopCoroutine(changeToGray);
            }
            if (restoreColor != null)
            {
                StopCoroutine(restoreColor);
            }

            changeToGray = StartCoroutine(ChangeToGray());
        }
    }

    IEnumerator ChangeToGray()
    {
        // Five steps 15 ms apart lower the tint through 230, 205, 180, 155 and 130 out of 255.
        for (int i = 1; i <= 5; i++)
        {
            float colorValue = ((255 - i * 25) / 255f);

            if (!isComeSoon)
            {
                skeletonGraphic.color = new Color(colorValue, colorValue, colorValue);
            }
            else
            {
                comeSoonImage.color = new Color(colorValue, colorValue, colorValue);
            }
            if (lockIcon != null)
            {
                lockIcon.color = new Color(colorValue, colorValue, colorValue);
            }

            yield return new WaitForSeconds(0.015f);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isUnlocked)
        {
            if (changeToGray != null)
            {
                StopCoroutine(changeToGray);
            }
            if (restoreColor != null)
            {
                StopCoroutine(restoreColor);
            }

            restoreColor = StartCoroutine(RestoreColor());
        }
    }

    IEnumerator RestoreColor()
    {
        // Below minClickPos only the lockIcon is reset to white; the main graphic keeps its
        // current color.
        if (gameObject.transform.position.y <= minClickPos)
        {
            if (lockIcon != null)
            {
                lockIcon.color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
            }
            yield break;
        }


        // Steps of 155, 180, 205, 230 and 255 bring the tint back to full white.
        for (int i = 1; i <= 5; i++)
        {
            float colorValue = ((130 + i * 25) / 255f);
            if (!isComeSoon)
            {
                skeletonGraphic.color = new Color(colorValue, colorValue, colorValue);
            }
            else
            {
                comeSoonImage.color = new Color(colorValue, colorValue, colorValue);
            }
            if (lockIcon != null)
            {
                lockIcon.color = new Color(colorValue, colorValue, colorValue);
            }

            yield return new WaitForSeconds(0.015f);
        }
    }


    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (gameObject.transform.position.y <= minClickPos)
        {
            return;
        }

        TKAudioPlayManager.instance.Play("audio|click");

        if (!isUnlocked)
        {
            UIOverlay.Instance.ShowCommonTips(ScriptLocalization.Tips_Unlock_Previous_Level, true);
            return;
        }

        // The level index is read from the LevelSelectBtn on the object under the pointer, not
        // from this button's own field.
        var clickLevelIndex = eventData.pointerCurrentRaycast.gameObject.GetComponent<LevelSelectBtn>().levelIndex;

        // Levels above 8 and coming-soon buttons only show the coming-soon tip.
        if (!isComeSoon && clickLevelIndex <= 8)
        {
            // With levelCostBase 100 and levelCostIncrease 50, level 3 costs 100 + 50 * 2 = 200. A
            // cost of 0 or less skips the popup and loads the game directly.
            var needGoldCount = Env.ServerConfig.levelCostBase + Env.ServerConfig.levelCostIncrease * (clickLevelIndex - 1);
            if (needGoldCount > 0)
            {
                var levelCostPanel = new LevelCostPanel("prefab/level_selection", "level_cost_panel", string.Empty, false, false);
                levelCostPanel.isBlurBackGround = true;
                levelCostPanel.levelIndex = clickLevelIndex;
                levelCostPanel.needGoldCount = needGoldCount;
                levelCostPanel.show();


                // The tint coroutines are stopped and the graphic is set to white, so the button
                // isn't left dimmed behind the popup.
                if (changeToGray != null)
                {
                    StopCoroutine(changeToGray);
                }
                if (restoreColor != null)
                {
                    StopCoroutine(restoreColor);
                }

                skeletonGraphic.color = new Color(255 / 255f, 255 / 255f, 255 / 255f);
            }
            else
            {
                Env.User.curChooseLevelIndex = clickLevelIndex;

                GameLoading.Instance.Show();
                SystemManager.showStage<BaaBaaPlane.Stage.GameStage>(StageRepository.GameStage.SceneName, true, GameLoading.Instance.OnNewStageLoaded);
            }
        }
        else
        {
            UIOverlay.Instance.ShowCommonTips(ScriptLocalization.Tips_Come_Soon, true);
        }
    }
}
