// Stand-in for NTween's UITweener: a tween that plays when added or enabled, from → to over duration (after delay), Once/Loop/PingPong, and calls onFinishCallback at the end.
using System;
using UnityEngine;

namespace NTween
{
    public abstract class UITweener : MonoBehaviour
    {
        public enum Style { Once, Loop, PingPong }

        public Style style = Style.Once;
        public float delay;
        public float duration = 1f;
        /// <summary>When true the tween runs on Time.unscaledDeltaTime, so it also plays while the game is paused.</summary>
        public bool ignoreTimeScale = true;
        /// <summary>Called each time a Once tween reaches its end (either end, when played in reverse).</summary>
        public Action<UITweener> onFinishCallback;

        float _factor;            // 0 = from, 1 = to
        int _direction = 1;       // +1 towards to, -1 towards from
        bool _started;
        float _delayLeft;

        /// <summary>Plays towards <c>to</c> from where the tween is.</summary>
        public void PlayForward() => Play(true);
        /// <summary>Plays back towards <c>from</c> from where the tween is.</summary>
        public void PlayReverse() => Play(false);
        public void Play(bool forward)
        {
            _direction = forward ? 1 : -1;
            enabled = true;
        }

        /// <summary>Puts the tween at the start of its current direction and applies that value; the delay is waited again.</summary>
        public void ResetToBeginning()
        {
            _started = false;
            _factor = _direction > 0 ? 0f : 1f;
            Sample(_factor, false);
        }

        /// <summary>Each enable starts the run again from where the tween is, waiting the delay first.</summary>
        protected virtual void OnEnable() { _started = false; }

        protected virtual void Update()
        {
            float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (!_started) { _started = true; _delayLeft = delay; }
            if (_delayLeft > 0) { _delayLeft -= dt; if (_delayLeft > 0) return; dt = -_delayLeft; _delayLeft = 0; }

            float step = duration > 0 ? dt / duration : 1f;
            _factor += step * _direction;
            bool finished = false;
            if (style == Style.Loop)
            {
                if (_factor > 1f) _factor -= Mathf.Floor(_factor);
                else if (_factor < 0f) _factor += Mathf.Ceil(-_factor);
            }
            else if (style == Style.PingPong)
            {
                if (_factor > 1f) { _factor = 1f - (_factor - Mathf.Floor(_factor)); _direction = -1; }
                else if (_factor < 0f) { _factor = -_factor; _factor -= Mathf.Floor(_factor); _direction = 1; }
            }
            else if (duration <= 0 || (_direction > 0 && _factor >= 1f) || (_direction < 0 && _factor <= 0f))
            {
                _factor = _direction > 0 ? 1f : 0f;
                finished = true;
            }
            Sample(_factor, finished);
            if (finished)
            {
                enabled = false;
                onFinishCallback?.Invoke(this);
            }
        }

        /// <summary>Applies the value at <paramref name="factor"/> (0..1) to the target.</summary>
        protected abstract void Sample(float factor, bool isFinished);
    }
}
