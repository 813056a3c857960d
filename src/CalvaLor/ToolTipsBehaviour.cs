/*
 * Shows a tooltip after the pointer is held down on this object and hides it on release.
 * Pointer-down records the screen position and starts a timer. While the pointer stays down,
 * LateUpdate adds unscaled time each frame, and once the total exceeds DelayTime it sets
 * TipsEnable. The TipsEnable setter then passes the text and anchor from the ITipsContent on the
 * same GameObject to ToolTip. Pointer-up resets the timer and clears TipsEnable, which hides the
 * tooltip.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
namespace CalvaLor
{
    public class ToolTipsBehaviour : MonoBehaviour, IPointerDownHandler, IPointerExitHandler,IPointerUpHandler 
    {
        public ToolTip ToolTip { get; set; }
        
        private float _timePassed = 0;
        private const float threshold = .5f;

        private Vector3 _pointerPos;
        private bool _pointerDown;
        private bool _tipsEnable;

        public bool AutoClose;
        public float OffsetX = 100;
        public float OffsetY = 100;

        public float DelayTime = .5f;

        private ITipsContent _tipsContent;

        /// <summary>
        /// The setter acts only on a change, so repeated assignments neither re-show nor re-hide.
        /// The flag is stored before the null checks on the content and ToolTip, so it still flips
        /// when either is missing.
        /// </summary>
        private bool TipsEnable
        {
            get { return _tipsEnable; }
            set
            {
                if (_tipsEnable == value)
                {
                    return;
                }
                _tipsEnable = value;
                if (TipsContent == null)
                {
                    return;
                }
                if (_tipsEnable)
                {
                    if (ToolTip != null)
                    {
                        ToolTip.SetTooltip(TipsContent.TipsText, _pointerPos, TipsContent.Anchor, AutoClose, OffsetX,
                            OffsetY, true);
                    }
                }
                else
                {
                    if (ToolTip != null)
                    {
                        ToolTip.HideTooltip();
                    }
                }
            }
        }

        /// <summary>
        /// Looked up on first access and cached. If none is found it stays null, and the lookup
        /// repeats on the next access.
        /// </summary>
        public ITipsContent TipsContent
        {
            get
            {
                if (_tipsContent == null)
                {
                    _tipsContent = GetComponent<ITipsContent>();
                }

                return _tipsContent;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _timePassed = 0;
            _pointerDown = true;
            _pointerPos = new Vector3(eventData.position.x, eventData.position.y, 0);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _timePassed = 0;
            _pointerDown = false;
            
            TipsEnable = false;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
           
        }

        public void LateUpdate()
        {
            if (_pointerDown)
            {
                // Unscaled time keeps the delay running while Time.timeScale is 0. With DelayTime
                // 0.5, the tip appears on the first frame where the summed time goes past 0.5.
                _timePassed += Time.unscaledDeltaTime;

                if (_timePassed > DelayTime)
                {
                    if (TipsEnable == false)
                    {
                        TipsEnable = true;
                    }
                }
            }
        }
    }
}
