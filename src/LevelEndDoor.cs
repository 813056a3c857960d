/*
 * Plays the level-end door effect. Closing runs both position tweens forward; when the right
 * door's tween finishes, it darkens both sprites in five steps and then calls closeAnimCallBack.
 * Opening brightens the sprites back in five steps, runs the tweens in reverse, and calls
 * openAnimCallBack when the right door's tween ends. Each play replaces the right tween's finish
 * callback.
 */
using UnityEngine;
using System.Collections;
using NTween;
using System;

/// <summary>
/// 通关的时候关闭的门
/// </summary>
public class LevelEndDoor : MonoBehaviour
{

    public TweenPosition leftDoor;
    public TweenPosition rightDoor;

    public Action closeAnimCallBack;
    public Action openAnimCallBack;

    public void playCloseAnim()
    {
        this.leftDoor.PlayForward();
        this.rightDoor.PlayForward();
        rightDoor.onFinishCallback = new System.Action<UITweener>(CloseAnimFnished); ;
    }

    private void CloseAnimFnished(UITweener obj)
    {
        StartCoroutine(ChangeToGray());
    }

    IEnumerator ChangeToGray()
    {
        SpriteRenderer left = leftDoor.GetComponent<SpriteRenderer>();
        SpriteRenderer right = rightDoor.GetComponent<SpriteRenderer>();
        for (int i = 1; i <= 5; i++)
        {
            // Grey falls 25/255 per step, from 230/255 at i = 1 to 130/255 at i = 5, with 0.06 s
            // between steps.
            float cur = ((255f - i * 25) / 255f);
            left.color = new Color(cur, cur, cur);
            right.color = new Color(cur, cur, cur);
            yield return new WaitForSeconds(0.06f);
        }
        if(this.closeAnimCallBack != null)
            this.closeAnimCallBack();
    }

    public void playOpenAnim()
    {
        StartCoroutine(DoPlayOpenAnim());
    }

    IEnumerator DoPlayOpenAnim()
    {
        yield return RestoreColor();
        this.leftDoor.PlayReverse();
        this.rightDoor.PlayReverse();
        rightDoor.onFinishCallback = new System.Action<UITweener>(OpenAnimFnished); ;
    }

    IEnumerator RestoreColor()
    {
        SpriteRenderer left = leftDoor.GetComponent<SpriteRenderer>();
        SpriteRenderer right = rightDoor.GetComponent<SpriteRenderer>();
        for (int i = 1; i <= 5; i++)
        {
            // Grey rises from 155/255 at i = 1 to 255/255 at i = 5, so the doors start near the
            // 130/255 that ChangeToGray ended at and finish at full white.
            float cur = ((130f + i * 25) / 255f);
            left.color = new Color(cur, cur, cur);
            right.color = new Color(cur, cur, cur);
            yield return new WaitForSeconds(0.04f);
        }
    }

    private void OpenAnimFnished(UITweener obj)
    {
        if(this.openAnimCallBack != null)
            this.openAnimCallBack();
    }
}
