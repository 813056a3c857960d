namespace TKAction
{
	/// <summary>
	/// Slow at the start, speeding up: progress t³.
	/// </summary>
	public class CCEaseCubicIn : CCActionEase
	{
		public CCEaseCubicIn(CCAction action) : base(action)
		{
		}

		protected override float Ease(float t)
		{
			return t * t * t;
		}
	}
}
