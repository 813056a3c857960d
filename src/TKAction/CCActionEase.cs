namespace TKAction
{
	/// <summary>
	/// Runs an inner action over the same time with its progress reshaped by Ease.
	/// </summary>
	public abstract class CCActionEase : CCAction
	{
		protected readonly CCAction inner;

		protected CCActionEase(CCAction action) : base(action.duration)
		{
			inner = action;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			inner.StartWithTarget(node);
		}

		public override void Update(float t)
		{
			inner.Update(Ease(t));
		}

		public override void Stop()
		{
			inner.Stop();
		}

		protected abstract float Ease(float t);
	}
}
