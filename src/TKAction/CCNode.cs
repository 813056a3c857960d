using System;
using UnityEngine;

namespace TKAction
{
	/// <summary>
	/// What actions and timers run on: optionally a GameObject, whose transform the move and scale
	/// actions change. Actions and timers are ticked by TKActionBehaviour.
	/// </summary>
	public class CCNode
	{
		public GameObject gameObject { get; private set; }
		internal bool hasGameObject;

		public void CombineGameObject(GameObject go)
		{
			gameObject = go;
			hasGameObject = go != null;
		}

		/// <summary>A node whose GameObject has been destroyed is gone; its actions are dropped.</summary>
		internal bool IsGone
		{
			get { return hasGameObject && gameObject == null; }
		}

		public Transform transform
		{
			get { return gameObject != null ? gameObject.transform : null; }
		}

		public void RunAction(CCAction action)
		{
			TKActionBehaviour.GetActionManagerInstance().AddAction(action, this);
		}

		public void StopAllActions()
		{
			TKActionBehaviour.GetActionManagerInstance().RemoveAllActionsFromTarget(this);
		}

		public void ScheduleOnce(Action<float> selector, float delay)
		{
			TKActionBehaviour.GetSchedulerInstance().ScheduleOnce(this, selector, delay);
		}

		public void UnscheduleAllSelectors()
		{
			TKActionBehaviour.GetSchedulerInstance().UnscheduleAllForTarget(this);
		}
	}
}
