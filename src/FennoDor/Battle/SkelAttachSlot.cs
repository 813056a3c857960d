/*
 * Maps a slot name to a transform: only the exact name "Head" returns Head, and every other name,
 * including null, returns Spine.
 */
using UnityEngine;

namespace FennoDor.Battle
{
    /// <summary>
    /// 挂点插槽，目前用于差分皮肤的主体部分插槽信息
    /// </summary>
    public class SkelAttachSlot : MonoBehaviour
    {
        public Transform Spine;
        public Transform Head;

        public Transform GetAttachSlot(string name)
        {
            if (name == "Head")
            {
                return Head;
            }
            return Spine;
        }
    }
}
