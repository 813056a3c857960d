using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Moves the node's local position in x and y from where it is at the start to the point.
	/// </summary>
	public class CCMoveTo : CCAction
	{
		private readonly CCPoint to;
		private Vector3 from;

		public CCMoveTo(float duration, CCPoint to) : base(duration)
		{
			this.to = to;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			from = node.transform.localPosition;
		}

		public override void Update(float t)
		{
			target.transform.localPosition = new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z);
		}
	}
}
