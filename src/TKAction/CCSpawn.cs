using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Runs two actions together; it lasts as long as the longer one.
	/// </summary>
	public class CCSpawn : CCAction
	{
		private readonly CCAction one;
		private readonly CCAction two;

		public CCSpawn(CCAction one, CCAction two) : base(Mathf.Max(one.duration, two.duration))
		{
			this.one = one;
			this.two = two;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			one.StartWithTarget(node);
			two.StartWithTarget(node);
		}

		public override void Update(float t)
		{
			float time = t * duration;
			// Each action is scaled by its own duration. For durations 1 and 3 at t = 0.5 (1.5
			// seconds), the first holds at 1 and the second is at 0.5.
			one.Update(one.duration > 0f ? Mathf.Clamp01(time / one.duration) : 1f);
			two.Update(two.duration > 0f ? Mathf.Clamp01(time / two.duration) : 1f);
		}

		public override void Stop()
		{
			one.Stop();
			two.Stop();
		}
	}
}
