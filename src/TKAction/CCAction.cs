using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Base of the cocos-style actions: runs on a node for duration seconds, told its progress
	/// (0 to 1) every tick. An action of duration 0 finishes on its first tick.
	/// </summary>
	public abstract class CCAction
	{
		public float duration;
		protected CCNode target;
		protected float elapsed;
		private bool firstTick = true;

		protected CCAction(float duration)
		{
			this.duration = duration;
		}

		public virtual void StartWithTarget(CCNode node)
		{
			target = node;
			elapsed = 0f;
			firstTick = true;
		}

		public virtual bool IsDone()
		{
			return elapsed >= duration;
		}

		public void Step(float dt)
		{
			// The first tick shows the start state; time counts from the next one.
			if (firstTick)
				firstTick = false;
			else
				elapsed += dt;
			Update(duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f);
		}

		public abstract void Update(float t);

		public virtual void Stop()
		{
		}
	}
}
