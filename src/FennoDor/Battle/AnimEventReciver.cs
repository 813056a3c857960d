/*
 * Receives animation events fired on this GameObject and re-broadcasts most of them to subscribers
 * of AnimEventHandler as an AnimEvtParam, which carries a fixed tag such as "attack" or "hurt" and
 * this GameObject. PlaySound and PlayEffect act locally instead of forwarding. PlaySound plays a
 * clip or a Wwise bank/event. PlayEffect spawns a prefab. Awake caches the Animator, which
 * RegistAnimationEvent needs in order to attach a named event to one of the controller's clips at
 * runtime.
 */
using UnityEngine;

namespace FennoDor.Battle
{
    /// <summary>
    /// 动画事件接受者
    /// </summary>
    public class AnimEventReciver : MonoBehaviour 
    {

        /// <summary>
        /// Multicast delegate backing the custom event. It stays null until the first subscriber
        /// arrives, so every forwarding method checks it first and does nothing when no one
        /// listens.
        /// </summary>
        private AnimEventHandler _eventHandler;
        private Animator _animator;
        /// <summary>
        /// Gates only PlayEffect. Sounds and forwarded events ignore it.
        /// </summary>
        private bool _isPlayEffect = true;
        
        public bool IsPlayEffect
        {
            get
            {
                return _isPlayEffect;
            }
            set
            {
                _isPlayEffect = value;
            }
        }

        //产生动画效果事件
        public event AnimEventHandler AnimEventHandler
        {
            add
            {
                // Combine with a null delegate returns the other one, so the first subscriber
                // works. Removing the last subscriber brings the field back to null.
                _eventHandler = System.Delegate.Combine(_eventHandler, value) as AnimEventHandler;
            }
            remove
            {
                _eventHandler = System.Delegate.Remove(_eventHandler, value) as AnimEventHandler;
            }
        }


        public Animator Animator
        {
            get
            {
                return _animator;
            }
        }

        protected void Awake()
        {
            // Cached once. If no Animator is present, it stays null, and RegistAnimationEvent does
            // nothing.
            _animator = GetComponent<Animator>();
        }

        public void OnAttack(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                // Only the tag and the GameObject reach subscribers. The AnimationEvent's own
                // parameters are dropped here.
                _eventHandler(new AnimEvtParam("attack", gameObject));
            }
        }


        public void OnHurt(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("hurt", gameObject));
            }
        }

        public void OnDie(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("die", gameObject));
            }
        }

        public void OnScreenDisplay(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("ScreenDisplay", gameObject));
            }
        }
        /// <summary>
        /// 出生动画结束
        /// </summary>
        /// <param name="animEvt"></param>
        public void OnBirthEnd(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("BirthEnd", gameObject));
            }
        }
        public void PlaySound(AnimationEvent animEvt)
        {
            // Looks the Animator up again instead of using the cached one. Without an Animator the
            // state check is skipped and the sound plays.
            Animator ani = GetComponent<Animator>();
            if (ani != null)
            {
                AnimatorStateInfo currentState = ani.GetCurrentAnimatorStateInfo(0);
                AnimatorStateInfo nextState = ani.GetNextAnimatorStateInfo(0);
                // No sound plays while layer 0 is in, or transitioning into, a state named
                // "random".
                if(currentState.IsName("random") || nextState.IsName("random"))
                {
                    return;
                }
            }

            // An AudioClip reference takes precedence. The string parameter is read only when no
            // clip is attached.
            AudioClip audio = animEvt.objectReferenceParameter as AudioClip;
            if (audio != null)
            {
                var player = gameObject.GetComponent<WelviVio.AudioPlay>();
                if (player == null)
                {
                    // Added on the first sound and reused by later calls.
                    player = gameObject.AddComponent<WelviVio.AudioPlay>();
                }
                player.PlayAudioClip(audio, 0);
            }
            else if (string.IsNullOrEmpty(animEvt.stringParameter) == false)
            {
                // For example, "BankA|Hit01" gives bank "BankA" and event "Hit01". A string with
                // no '|' or with more than one splits into a different count and plays nothing.
                string[] bankEventData = animEvt.stringParameter.Split('|');
                if(bankEventData.Length == 2)
                {
                    string wwise_bankPath = bankEventData[0];
                    string wwise_eventName = bankEventData[1];

                    var info = new WelviVio.WwisePlayBankData
                    {
                        gameObject = gameObject,
                        wwise_bankName = wwise_bankPath,
                        wwise_eventName = wwise_eventName,
                        wwise_stateGroup = string.Empty,
                        wwise_state = string.Empty,
                        isBackGround = false,
                    };
                    // If no Wwise playback function has been assigned, the request is dropped.
                    if (WelviVio.TKPluginAudioPlayDelegate.PlayWwiseBankFunc != null)
                    {
                        WelviVio.TKPluginAudioPlayDelegate.PlayWwiseBankFunc(info);
                    }
                }
            }

        }
        public void OnHidden()
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("hidden", gameObject));
            }
        }


        public void PlayEffect(AnimationEvent animEvt)
        {
            GameObject effObj = animEvt.objectReferenceParameter as GameObject;
            // An intParameter of 0 makes the effect follow this object. Any other value leaves it
            // free in the world at the spawn pose.
            int isPartical = animEvt.intParameter;
            if (effObj != null && _isPlayEffect == true)
            {
                var _prefab = Instantiate<GameObject>(effObj, transform.position, transform.rotation);

                if (isPartical == 0)
                {
                    // Passing true keeps the spawn position and rotation. Setting localScale to
                    // one afterwards makes the effect take on the parent's scale.
                    _prefab.transform.SetParent(transform, true);
                    _prefab.transform.localScale = Vector3.one;
                }

                // Destroyed after 10 seconds either way. When parented, it also goes away earlier
                // if this object is destroyed.
                Destroy(_prefab, 10);
            }
        }

        public void BegunTimeScale(AnimationEvent animEvt)
        {

            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("BegunTimeScale", gameObject));
            }

        }

        public void EndTimeScale(AnimationEvent animEvt)
        {

            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("EndTimeScale", gameObject));
            }

        }
        public void RushEnd(AnimationEvent animEvt)
        {
        }
        /// <summary>
        /// 开始出生动画时的特效点
        /// </summary>
        /// <param name="animEvt"></param>
        public void OnSpawnEffect(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("SpawnEffect", gameObject));
            }
        }

        /// <summary>
        /// 英雄入场开始动画时的特效点
        /// </summary>
        /// <param name="animEvt"></param>
        public void OnSpawned(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                _eventHandler(new AnimEvtParam("Spawned", gameObject));
            }
        }

        public void OnAnimationPlay(AnimationEvent animEvt)
        {
            if (_eventHandler != null)
            {
                // Also passes the name of the clip that fired the event, so subscribers can tell
                // which animation started.
                _eventHandler(new AnimEvtParam("OnAnimationPlay", gameObject, animEvt.animatorClipInfo.clip.name));
            }
        }

        /// <summary>
        /// Ensures the clip whose name equals stateName has an event calling functionName. The
        /// match is on clip names, not Animator state names. A new event keeps AnimationEvent's
        /// default time of 0, so it fires at the clip's start.
        /// </summary>
        public void RegistAnimationEvent(string stateName, string functionName)
        {
            // Does nothing when the Animator or its controller is missing.
            if (_animator != null && _animator.runtimeAnimatorController != null)
            {
                var anims = _animator.runtimeAnimatorController.animationClips;
                foreach (var a in anims)
                {
                    bool exist = false;
                    if (a.name == stateName)
                    {
                        for (int i = 0; i < a.events.Length; ++i)
                        {
                            AnimationEvent ev = a.events[i];
                            // Finding an existing event with this function name skips the add, so
                            // repeated calls never stack duplicate events.
                            if (ev.functionName == functionName)
                            {
                                exist = true;
                                break;
                            }
                        }
                        if (!exist)
                        {
                            AnimationEvent ev = new AnimationEvent();
                            ev.functionName = functionName;
                            a.AddEvent(ev);
                        }
                        // Stops after the first clip with a matching name, so other clips sharing
                        // that name are left unchanged.
                        break;
                    }
                }
            }
        }
    }
}
