/*
 * Cycles a list of sprites on a SpriteRenderer. Each Update adds frame time and, once that passes
 * stepInterval, advances one frame through Play. Wrapping past the last sprite counts a repeat.
 * With repeatCount -1 it loops forever; otherwise, after repeatCount wraps, the GameObject is
 * destroyed, or without autoDestory it stays on the last sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Mahjong {
    public class SequenceFrameAnim : MonoBehaviour {
        public List<Sprite> spritesList;
        public SpriteRenderer target = null;
        /// <summary>
        /// 自动销毁
        /// </summary>
        public bool autoDestory = true;
        /// <summary>
        /// 帧间隔
        /// </summary>
        public float stepInterval = 0.04f;
        /// <summary>
        /// 重复播放次数
        /// </summary>
        public int repeatCount = -1;
        /// <summary>
        /// 随机初始帧，多个动画同时播放时，开启
        /// </summary>
        public bool isRandomStartFrame;
        /// <summary>
        /// 当前帧
        /// </summary>
        private int curFrame = 0;
        private float fDelta = 0;
        private int curRepeatCount = 0;
        
        void Awake() {
            if (spritesList.Count < 1) {
                Debug.LogError("没有添加序列帧！！！");
            }
        }
        public void OnEnable() {
            // Re-enabling restarts the frame, the timer and the repeat count through Reset.
            if (target == null) {
                target = this.GetComponent<SpriteRenderer>();
            }
            Reset();
        }
        void Reset() {
            curFrame = 0;
            // The integer Range excludes its maximum, so the random start is a valid index.
            if (isRandomStartFrame) {
                // 随机生成一个图片的编号
                curFrame = UnityEngine.Random.Range(0, spritesList.Count);
            }
            fDelta = 0;
            curRepeatCount = 0;
        }
        public void Play(int iFrame) {
            // 如果序列帧播放完，则重复播放
            if (iFrame >= spritesList.Count) {
                // 重播
                iFrame = 0;
                curRepeatCount++;
                // Example: with repeatCount 2 and three sprites, index 0 shows again after the
                // first wrap, and the second wrap ends playback.
                if (curRepeatCount >= repeatCount && repeatCount != -1) {
                    if (autoDestory) {
                        GameObject.Destroy(gameObject);
                    }
                    return;
                }
            }
            target.sprite = spritesList[iFrame];
            curFrame = iFrame;
        }

        void Update() {
            fDelta += Time.deltaTime;
            if (fDelta > stepInterval) {
                // Leftover time is dropped, so at most one frame advances per Update.
                fDelta = 0;
                curFrame++;
                Play(curFrame);
            
            }
        }
    }
}
