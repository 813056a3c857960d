/*
 * Plays the timed level-change sequence, a chain of fixed waits in one coroutine. It spawns a
 * background and the current player's plane, shakes the camera, and covers the screen in white
 * while spawning rush effects. It then calls loadLevel, fades the white out, opens the doors and
 * finally calls finish. About 3 seconds pass before loadLevel and 2 more before finish. Both
 * callbacks are called without a null check, so StartAnimation needs non-null actions. Clear
 * removes every child created under this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NTween;
using CalvaLor;
using WelviVio;
using BaaBaaPlane;
using System;

public class CrossingMgr : MonoBehaviour {

    public Action loadLevelCallBack;
    public Action finishCallBack;


    public GameObject crossingBg1;

    public List<GameObject> crossingPlayers;
    public TweenPosition leftDoor, rightDoor;//两扇门
    public SpriteFadeIn whiteCoverFadeIn;
    public SpriteFadeOut whiteCoverFadeOut;
    public GameObject blackCover;

    public GameObject rushBg1;
    public GameObject rushBg2;

    public void StartAnimation(Action loadLevel, Action finish) {
        this.finishCallBack = finish;
        this.loadLevelCallBack = loadLevel;
        StartCoroutine(Go());
    }

    /// <summary>
    /// The door GameObjects are only activated here; their tweens are enabled near the end to play
    /// the opening.
    /// </summary>
    IEnumerator Go() {

        GameObject bgIns = (GameObject)Instantiate(crossingBg1);
        bgIns.transform.SetParent(this.transform);

        CrossingPlayer player = CreatePlayer();

        leftDoor.gameObject.SetActive(true);
        rightDoor.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        player.ShowCrossingAnim();

        TKAudioPlayManager.instance.Play("audio|crossing", TKAudioPlayManagerType.ONCE);

        yield return new WaitForSeconds(0.5f);

        GameLogic.current.ShakeCamera(2.5f, 20);

        yield return new WaitForSeconds(1f);

        whiteCoverFadeIn.gameObject.SetActive(true);
        whiteCoverFadeIn.enabled = true;

        yield return new WaitForSeconds(0.3f);

        //飞机渐现 如果背景图不一致 不会平滑过渡
        GameObject rush1 = (GameObject)Instantiate(rushBg1);
        rush1.transform.SetParent(this.transform);
        // The int overload of Random.Range excludes its max, so x falls in 300..339.
        rush1.transform.localPosition = new Vector3(UnityEngine.Random.Range(300, 340), 568);

        for (int i = 0; i < 2; i++) {
            GameObject rush2 = (GameObject)Instantiate(rushBg2);
            rush2.transform.SetParent(this.transform);
            if (i == 0) {
                rush2.transform.localPosition = new Vector3(UnityEngine.Random.Range(190, 210), UnityEngine.Random.Range(268, 868));
            } else {
                rush2.transform.localPosition = new Vector3(UnityEngine.Random.Range(430, 450), UnityEngine.Random.Range(268, 868));
                // The second copy sits on the right and is mirrored.
                rush2.GetComponent<SpriteRenderer>().flipX = true;
            }
        }
        yield return new WaitForSeconds(0.2f);

        whiteCoverFadeIn.enabled = false;

        yield return new WaitForSeconds(0.5f);
        // The level loads while the screen is still covered, before the white fades out.
        loadLevelCallBack();

        blackCover.SetActive(true);
        player.RemoveCrossingAnim();

        whiteCoverFadeOut.enabled = true;

        yield return new WaitForSeconds(0.3f);

        whiteCoverFadeOut.enabled = false;
        whiteCoverFadeOut.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.7f);
        leftDoor.enabled = true;
        rightDoor.enabled = true;

        yield return new WaitForSeconds(1f);
        finishCallBack();
    }

    public CrossingPlayer CreatePlayer() {
        int curPlayerId = UserDataMgr.Instance.GetCurPlayerIndex();
        // Player ids are 1-based: id 1 uses element 0, so the list needs an entry for every id.
        GameObject player = (GameObject)Instantiate(crossingPlayers[curPlayerId - 1]);
        player.transform.SetParent(this.transform);
        player.transform.position = new Vector3(320, 320);

        return player.GetComponent<CrossingPlayer>();
    }

    /// <summary>
    /// Destroys every child, including the backgrounds, rush effects and player spawned by Go.
    /// </summary>
    public void Clear() {
        GameUtil.DestroyChildren(this.transform);
    }
}
