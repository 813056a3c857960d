using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Scales the node evenly on all three axes to the scale.
	/// </summary>
	public class CCScaleTo3D : CCAction
	{
		private readonly float to;
		private Vector3 from;

		public CCScaleTo3D(float duration, float scale) : base(duration)
		{
			to = scale;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			from = node.transform.localScale;
		}

		public override void Update(float t)
		{
			target.transform.localScale = from + (new Vector3(to, to, to) - from) * t;
		}
	}
}
