using System.Collections.Generic;

namespace TKAction
{
	/// <summary>
	/// Runs the actions started on nodes; a finished action, or one whose node's GameObject is
	/// gone, is removed.
	/// </summary>
	public class CCActionManager
	{
		private readonly List<CCAction> actions = new List<CCAction>();
		private readonly List<CCNode> targets = new List<CCNode>();

		public void AddAction(CCAction action, CCNode node)
		{
			actions.Add(action);
			targets.Add(node);
			action.StartWithTarget(node);
		}

		public void Update(float dt)
		{
			// Actions added while ticking wait for the next frame.
			int count = actions.Count;
			for (int i = 0; i < count && i < actions.Count; i++)
			{
				CCAction action = actions[i];
				if (targets[i].IsGone)
				{
					actions[i] = null;
					continue;
				}
				if (action == null)
					continue;
				action.Step(dt);
				if (action.IsDone() && i < actions.Count && actions[i] == action)
				{
					action.Stop();
					actions[i] = null;
				}
			}
			for (int i = actions.Count - 1; i >= 0; i--)
			{
				if (actions[i] == null)
				{
					actions.RemoveAt(i);
					targets.RemoveAt(i);
				}
			}
		}

		public void RemoveAllActionsFromTarget(CCNode node)
		{
			for (int i = 0; i < actions.Count; i++)
			{
				if (targets[i] == node)
					actions[i] = null;
			}
		}

		public void RemoveAllActions()
		{
			for (int i = 0; i < actions.Count; i++)
				actions[i] = null;
		}
	}
}
