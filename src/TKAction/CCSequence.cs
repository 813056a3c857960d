namespace TKAction
{
	/// <summary>
	/// Runs one action, then the other; the second starts where the first ends.
	/// </summary>
	public class CCSequence : CCAction
	{
		private readonly CCAction one;
		private readonly CCAction two;
		private int current;

		public CCSequence(CCAction one, CCAction two) : base(one.duration + two.duration)
		{
			this.one = one;
			this.two = two;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			current = 0;
			one.StartWithTarget(node);
		}

		public override void Update(float t)
		{
			// For durations 1 and 2 (total 3) and t = 0.5, time is 1.5: the first action is
			// finished and the second is at 0.25.
			float time = t * duration;
			if (current == 0)
			{
				if (time < one.duration)
				{
					one.Update(time / one.duration);
					return;
				}
				// The first action is snapped to its end even when a frame jumps past it.
				one.Update(1f);
				one.Stop();
				current = 1;
				two.StartWithTarget(target);
			}
			float rest = time - one.duration;
			// A second action with zero duration goes straight to its end.
			two.Update(two.duration > 0f ? UnityEngine.Mathf.Clamp01(rest / two.duration) : 1f);
			// The second action is stopped only once; later updates still move it, but do not stop
			// it again.
			if (t >= 1f && current == 1)
			{
				current = 2;
				two.Stop();
			}
		}
	}
}
