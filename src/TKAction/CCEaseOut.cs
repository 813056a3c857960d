using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Fast at the start, slowing to the end: progress t^(1/rate).
	/// </summary>
	public class CCEaseOut : CCActionEase
	{
		private readonly float rate;

		public CCEaseOut(CCAction action, float rate) : base(action)
		{
			this.rate = rate;
		}

		protected override float Ease(float t)
		{
			return Mathf.Pow(t, 1f / rate);
		}
	}
}
