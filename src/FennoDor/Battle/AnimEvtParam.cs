/*
 * Carries one animation event as a single value: the event name, the GameObject that raised it and
 * any extra arguments.
 */
using UnityEngine;

namespace FennoDor.Battle
{
    /// <summary>
    /// 动画事件参数
    /// </summary>
    public struct AnimEvtParam
    {
        public string EventName;
        public GameObject Sender;
        public object[] Parameters;

        public AnimEvtParam(string evt, GameObject sender, params object[] parameters)
        {
            EventName = evt;
            Sender = sender;
            Parameters = parameters;
        }
    }
}
