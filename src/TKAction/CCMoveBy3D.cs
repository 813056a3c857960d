/*
 * Offsets from the local position captured at start, so t 0.5 with delta (100,0,0) puts the node
 * 50 units along x from there.
 */
using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// Moves the node's local position by the offset.
	/// </summary>
	public class CCMoveBy3D : CCAction
	{
		private readonly Vector3 delta;
		private Vector3 from;

		public CCMoveBy3D(float duration, Vector3 delta) : base(duration)
		{
			this.delta = delta;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			from = node.transform.localPosition;
		}

		public override void Update(float t)
		{
			target.transform.localPosition = from + delta * t;
		}
	}
}
