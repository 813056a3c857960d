/*
 * Runs the bound command when the component receives a pointer click, which Unity's EventSystem
 * delivers through IPointerClickHandler; with no command hooked up, Execute does nothing.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace WelviVio
{
    /// <summary>
    /// 点击事件类型CammandBinder
    /// </summary>
    [AddComponentMenu("FennoDor/Databinding/ClieckEvtBinder")]
    public class ClieckEvtBinder : CammandBinder, IPointerClickHandler
    {
        /// <summary>
        /// 在这里触发执行Execute  Cammand在Context里面绑定
        /// </summary>
        /// <param name="eventData"></param>
        public void OnPointerClick(PointerEventData eventData)
        {
            Execute();
        }
    }
}
