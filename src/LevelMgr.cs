/*
 * Runs the chain of levels in the game scene. Level 1 is built directly. Any other chosen level
 * enters through the crossing animation, which loads the level during the animation and creates
 * the player only when it ends. Passing a level stops shooting, clears enemies and bullets, and
 * hides the normal UI. Five seconds later the end door closes. When it has closed, the level is
 * cleared and the boss balance shows for five seconds. The next level then loads, wrapping after
 * the last one, and the door opens. The door-open callback restores shooting and the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CalvaLor;
using BaaBaaPlane;
using Env = BaaBaaPlane.Env;
using BaaBaaPlane.ResConfig;

public class LevelMgr : MonoBehaviour
{
    /// <summary>
    /// One-based index into levelsList.
    /// </summary>
    private int curLevelIndex = 1;
    public List<GameObject> levelsList;
    public ExternalPrefab lvEndDoor;
    private GameObject curLevelIns;
    /// <summary>
    /// Set when the game starts at a level other than 1 and enters through the crossing animation.
    /// </summary>
    public bool isCrossingEntry = false;
   
    void Start()
    {
        curLevelIndex = Env.User.curChooseLevelIndex;
        TKAudioPlayManager.instance.StopBackMusic();
        if (curLevelIndex == 1)
        {
            curLevelIns = GameObject.Instantiate(levelsList[curLevelIndex - 1]);
            curLevelIns.transform.SetParent(this.gameObject.transform);
            GameLogic.current.playerMgr.CreatePlayer();
        }
        else // 跨关
        {
            isCrossingEntry = true;
            // The first callback loads the level during the animation; the second creates the
            // player after it ends.
            GameLogic.current.crossingMgr.StartAnimation(CrossingLoadLevel, CrossingFinished);
        }
    }

    private void CrossingLoadLevel()
    {
        curLevelIns = GameObject.Instantiate(levelsList[curLevelIndex - 1]);
        var lvBase = curLevelIns.GetComponent<LevelBase>();
        // Crossing entry uses an entryDelay of 2; GoToNextLevel uses 3.
        lvBase.isCrossingToLevel = true;
        lvBase.entryDelay = 2f;
        curLevelIns.transform.SetParent(this.gameObject.transform);
    }

    private void CrossingFinished()
    {
        // The player is created only after the crossing animation, then the crossing is cleared
        // and the game panel enters play.
        GameLogic.current.playerMgr.CreatePlayer();
        GameLogic.current.crossingMgr.Clear();
        // ready to shoot enemies
        GameLogic.current.gamePanel.Entry();
    }

    public int getCurLevelIndex()
    {
        return curLevelIndex;
    }

    public void OnLevelPassed()
    {
        var player = GameLogic.current.playerMgr.GetPlayer().GetComponent<Player>();
        player.stopShoot();
        curLevelIns.GetComponent<LevelBase>().OnLevelPass();
        // clear enemies and bullets
        GameUtil.DestroyChildren(GameLogic.current.enemyRoot);
        GameUtil.DestroyChildren(GameLogic.current.enemyBulletRoot);
        // The normal UI is hidden and blocked from input until doorOpenCallBack restores it.
        GameLogic.current.gamePanel.normalUIRoot.alpha = 0f;
        GameLogic.current.gamePanel.normalUIRoot.interactable = false;
        StartCoroutine(CloseDoor());
    }

    private IEnumerator CloseDoor()
    {
        yield return new WaitForSeconds(5f);
        var door = lvEndDoor.instance.GetComponent<LevelEndDoor>();
        // The callback is set before the close animation starts, so the door can report
        // completion.
        door.closeAnimCallBack = doorCloseCallBack;
        door.playCloseAnim();
        lvEndDoor.gameObject.SetActive(true);
    }

    private void doorCloseCallBack()
    {
        StartCoroutine(ClearLevel());
    }

    IEnumerator ClearLevel()
    {
        // Destroys every child of this object, which includes the finished level instance.
        GameUtil.DestroyChildren(this.transform);
        GameLogic.current.gamePanel.bossBalanceUI.Show(curLevelIndex);
        yield return new WaitForSeconds(5f);
        GameLogic.current.gamePanel.bossBalanceUI.Hide();
        GoToNextLevel();
    }

    void GoToNextLevel()
    {
        curLevelIndex += 1;
        // Wraps around. Example: with 3 levels, after level 3 the index becomes 4 > 3 and resets
        // to 1.
        if (curLevelIndex > levelsList.Count)
        {
            curLevelIndex = 1;
        }
        curLevelIns = GameObject.Instantiate(levelsList[curLevelIndex - 1]);
        var lvBase = curLevelIns.GetComponent<LevelBase>();
        lvBase.entryDelay = 3f;
        curLevelIns.transform.SetParent(this.gameObject.transform);
        // 由于跨关的原因，不移动玩家的位置
        var door = lvEndDoor.instance.GetComponent<LevelEndDoor>();
        // The next level is already built behind the door; doorOpenCallBack resumes play when the
        // door has opened.
        door.openAnimCallBack = doorOpenCallBack;
        door.playOpenAnim();
    }

    /// <summary>
    /// Hides the door and undoes what OnLevelPassed turned off: the player resumes shooting and the
    /// normal UI is shown and interactable again.
    /// </summary>
    private void doorOpenCallBack()
    {
        lvEndDoor.gameObject.SetActive(false);
        var player = GameLogic.current.playerMgr.GetPlayer().GetComponent<Player>();
        player.startShoot();
        GameLogic.current.gamePanel.normalUIRoot.alpha = 1f;
        GameLogic.current.gamePanel.normalUIRoot.interactable = true;
    }
}
