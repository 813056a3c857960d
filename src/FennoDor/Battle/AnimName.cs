/*
 * Declares the handler signature for animation events carrying one parameter object.
 */
using UnityEngine;

namespace FennoDor.Battle
{
    public delegate void AnimEventHandler(AnimEvtParam evtParam);
}
