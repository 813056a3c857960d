using System;

namespace TKAction
{
	/// <summary>
	/// Calls the function once with the node, at once.
	/// </summary>
	public class CCCallFuncN : CCAction
	{
		private readonly Action<CCNode> func;
		private bool called;

		public CCCallFuncN(Action<CCNode> func) : base(0f)
		{
			this.func = func;
		}

		public override void StartWithTarget(CCNode node)
		{
			base.StartWithTarget(node);
			called = false;
		}

		public override void Update(float t)
		{
			if (called)
				return;
			called = true;
			if (func != null)
				func(target);
		}
	}
}
