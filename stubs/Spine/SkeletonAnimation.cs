// Stand-in for the Spine runtime's SkeletonAnimation: keeps the animation on each track and advances it with Time.deltaTime; nothing is drawn (the MeshRenderer is there for the callers that tint it).
using UnityEngine;

namespace Spine.Unity
{
    [RequireComponent(typeof(MeshRenderer)), RequireComponent(typeof(MeshFilter))]
    public class SkeletonAnimation : MonoBehaviour
    {
        /// <summary>The animation started on track 0 when the skeleton is set up (a view sets it; AnimationName keeps it).</summary>
        [SerializeField] protected string _animationName;
        /// <summary>The loop flag AnimationName uses.</summary>
        public bool loop;

        AnimationState _state;
        Skeleton _skeleton;

        public AnimationState AnimationState { get { Initialize(); return _state; } }
        public Skeleton Skeleton { get { Initialize(); return _skeleton; } }

        /// <summary>The name of track 0's animation. Setting another name plays it with <see cref="loop"/>;
        /// setting the name already playing changes nothing; null or empty clears the track.</summary>
        public string AnimationName
        {
            get { if (_state == null) return _animationName; return _state.GetCurrent(0)?.Animation.Name; }
            set
            {
                if (_state == null) { _animationName = value; return; }
                if (value == AnimationName) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) _state.ClearTrack(0);
                else _state.SetAnimation(0, value, loop);
            }
        }

        void Initialize()
        {
            if (_state != null) return;
            _state = new AnimationState();
            _skeleton = new Skeleton();
            if (!string.IsNullOrEmpty(_animationName)) _state.SetAnimation(0, _animationName, loop);
        }

        protected virtual void Awake() => Initialize();

        protected virtual void Update() => AnimationState.Update(Time.deltaTime);
    }
}
