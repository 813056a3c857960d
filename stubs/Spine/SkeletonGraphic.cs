// Stand-in for the Spine runtime's SkeletonGraphic: a UI graphic that keeps the animation on each track and advances it with Time.deltaTime; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    public class SkeletonGraphic : MaskableGraphic
    {
        /// <summary>Played on track 0 when the graphic is set up (set by the view).</summary>
        public string startingAnimation;
        public bool startingLoop;

        AnimationState _state;
        Skeleton _skeleton;

        public AnimationState AnimationState { get { Initialize(); return _state; } }
        public Skeleton Skeleton { get { Initialize(); return _skeleton; } }

        void Initialize()
        {
            if (_state != null) return;
            _state = new AnimationState();
            _skeleton = new Skeleton();
            if (!string.IsNullOrEmpty(startingAnimation)) _state.SetAnimation(0, startingAnimation, startingLoop);
        }

        protected override void Awake() { base.Awake(); Initialize(); }

        protected virtual void Update() => AnimationState.Update(Time.deltaTime);
    }
}
