/*
 * Drives a charging laser hazard. A fill bar charges by 0.03 per frame; then a laser sprite fills
 * at a slowing rate while its box collider grows in proportion. The laser stays on for two
 * seconds, everything resets, and after a one-second gap charging begins again. Start empties both
 * fills, sets the fill method and origin, saves the collider's full size and shrinks it to 1×1, so
 * the collider and visuals start together. DoProcess runs forever, advancing one step per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalvaLor;
using WelviVio;
using UnityEngine;

public class Enemy13 : MonoBehaviour
{
    public SpriteRenderer process;
    public SpriteRenderer lightAnim;
    public BoxCollider2D lightCollider;
    private float processFillAmount = 0;
    private float lightFillAmount = 0;
    /// <summary>
    /// Full collider size saved before shrinking, so each laser can scale back up to it.
    /// </summary>
    private Vector2 lightColliderSize;
    #region Unity
    private void Start()
    {
        processFillAmount = 0;
        process.material.SetFloat("_Fill", 0);
        process.material.SetInt("_FillMethod", 1);
        process.material.SetInt("_FillOrigin", 2);

        lightFillAmount = 0;
        lightAnim.material.SetFloat("_Fill", 0);
        lightAnim.material.SetInt("_FillMethod", 1);
        lightAnim.material.SetInt("_FillOrigin", 2);
        lightColliderSize = lightCollider.size;
        lightCollider.size = new Vector2(1, 1);
        StartCoroutine(DoProcess());
    }
    #endregion

    #region IEnumerator
    /// <summary>
    /// 改变填充比，模拟进度条读条效果
    /// </summary>
    private IEnumerator DoProcess()
    {
        // The int overload of Random.Range excludes its max, so this delay is 0 or 1 second.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0,2));
        while (true)
        {
            // At 0.03 per frame the bar reaches 1 after about 34 frames; the value is clamped at
            // 1.
            processFillAmount += 0.03f;
            if (processFillAmount > 1)
            {
                processFillAmount = 1;
            }
            process.material.SetFloat("_Fill", processFillAmount);

            if (processFillAmount >= 1)
            {
                TKAudioPlayManager.instance.Play("audio|enemy_shooter_laser_1", TKAudioPlayManagerType.ONCE, false, null);
                float lightSpeed = 0.3f;
                while (true)
                {
                    // Speed drops by 0.005 each frame before it is added: fills run 0.295, 0.585,
                    // 0.87, then 1.15, clamped to 1, so the laser is full on the fourth frame.
                    if(lightSpeed > 0.01f)
                    {
                        lightSpeed -= 0.005f;
                    }
                    lightFillAmount += lightSpeed;
                    if (lightFillAmount > 1)
                    {
                        lightFillAmount = 1;
                    }
                    //激光效果
                    lightAnim.material.SetFloat("_Fill", lightFillAmount);
                    //激光碰撞范围
                    lightCollider.size = new Vector2(lightColliderSize.x*lightFillAmount,lightColliderSize.y*lightFillAmount);
                    // The loop exits at full fill without yielding, so the collider is already
                    // full size when the two-second wait starts.
                    if(lightFillAmount >= 1)
                    {
                        break;
                    }
                    yield return null;
                }

                yield return new WaitForSeconds(2);
                //恢复填充比，进度条效果
                process.material.SetFloat("_Fill", 0);
                processFillAmount = 0;
                //激光消失
                lightAnim.material.SetFloat("_Fill", 0);
                lightFillAmount = 0;
                //还原碰撞范围
                lightCollider.size = new Vector2(1, 1);
                //等待一会，起到间隔效果
                yield return new WaitForSeconds(1);
            }
            // Yields once per frame while charging. After a full laser cycle it also yields one
            // more frame before charging restarts.
            yield return null;
        }
    }
    #endregion
}
