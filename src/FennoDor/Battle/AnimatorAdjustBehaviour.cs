/*
 * While the animator's base layer plays one of the listed states, the object's transform is moved
 * along a curve between the adjusted pose and the reference pose on every animator move. The curve
 * is sampled at the state's normalized time and scales the offset from AdjustPos to RefPos, and
 * the same blend is applied to the Euler angles. When any other state plays, or the component is
 * disabled, ResetAdjust puts the transform back to the adjusted pose. The _isAdjusting flag makes
 * that reset happen once rather than on every frame.
 */
using UnityEngine;

namespace FennoDor.Battle
{
    /// <summary>
    /// 动作调整脚本
    /// 将此动画调整组件放置在动画模型的根节点下，这样方便调整相关参数（调整后需要记得把对应的Transform信息调整为0
    /// </summary>
    public class AnimatorAdjustBehaviour : MonoBehaviour
    {
        public AnimationCurve AnimCur;//动态调整上的动画曲线
        public Vector3 RefPos;//参考位置，一般为前置或者后置动作完成后模型的位置
        public Vector3 RefEulerAngles;//参考欧拉角，方向
        public Vector3 AdjustPos;//调整位置，调整后的位置
        public Vector3 AdjustEulerAngles;//调整欧拉角，调整后的方向
        public string[] AdjustStateNames;//需要调整动作的名称
        private bool _isAdjusting;//是否正在调整动画 避免多次复位

        protected void Start()
        {
        }

        /// <summary>
        /// 逐帧调整
        /// </summary>
        public void OnAnimatorMove()
        {
            // The transform is driven only when an Animator sits on this same object; without one,
            // nothing moves.
            Animator animatorAdjust = this.GetComponent<Animator>();
            if (animatorAdjust != null)
            {
                AnimatorStateInfo animatorState = animatorAdjust.GetCurrentAnimatorStateInfo(0);
                //移动方向
                Vector3 movePos = RefPos - AdjustPos;
                Vector3 moveEuler = RefEulerAngles - AdjustEulerAngles;
                //调整状态动作
                if (IsAdjustState(animatorState))
                {
                    _isAdjusting = true;
                    // Example: with AdjustPos (0,0,0), RefPos (0,0,2) and a curve value of 0.5 at
                    // the current normalized time, the position becomes (0,0,1).
                    this.transform.position = AdjustPos + AnimCur.Evaluate(animatorState.normalizedTime) * movePos;
                    Quaternion qua = new Quaternion();
                    // The angles are blended component by component as plain numbers, and only
                    // then turned into a rotation.
                    qua.eulerAngles = AdjustEulerAngles + AnimCur.Evaluate(animatorState.normalizedTime) * moveEuler;
                    this.transform.rotation = qua;
                }
                else//重置数据
                {
                    ResetAdjust();
                }
            }
        }
        public void OnEnable()
        {

        }
        public void OnDisable()
        {
            ResetAdjust();
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void ResetAdjust()
        {
            if (_isAdjusting)
            {
                _isAdjusting = false;
                this.transform.position = AdjustPos;
                Quaternion qua = new Quaternion();
                qua.eulerAngles = AdjustEulerAngles;
                this.transform.rotation = qua;
            }
        }
        /// <summary>
        /// 是否处于调整状态
        /// </summary>
        private bool IsAdjustState(AnimatorStateInfo animatorStateInfo)
        {
            bool bRes = false;
            if (AdjustStateNames != null)
            {
                // The first matching name ends the search; a null array means no state is
                // adjusted.
                for (int i = 0; i < AdjustStateNames.Length; i++)//判断是否处于调整状态
                {
                    if (animatorStateInfo.IsName(AdjustStateNames[i]))
                    {
                        bRes = true;
                        break;
                    }
                }
            }
            return bRes;
        }
    }
}
