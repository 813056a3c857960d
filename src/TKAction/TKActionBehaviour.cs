/*
 * Runs the frame loop for actions. Each Update advances the lazily created CCActionManager and
 * CCScheduler by Time.deltaTime, then runs callbacks queued with AddNextCall; LateUpdate runs
 * those queued with AddLateCall. All queues are static and shared, so queued callbacks run in
 * whichever instance drains them first in a frame. Each callback runs once and is then dropped.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TKAction
{
	public class TKActionBehaviour:MonoBehaviour
	{
		private struct ActionItem
		{
			public UnityEngine.Object target;
			public System.Action action;
		}
		
		static List<ActionItem> NextUpdateActions = new List<ActionItem>();
		static List<ActionItem> LateUpdateActions = new List<ActionItem>();
		/// <summary>
		/// Callers add only to the Cache lists, which are moved into the run lists just before
		/// running. A callback that queues another during a run therefore does not change the list
		/// being iterated, and the new one waits for the next pass.
		/// </summary>
		static List<ActionItem> NextUpdateActionsCache = new List<ActionItem>();
		static List<ActionItem> LateUpdateActionsCache = new List<ActionItem>();
		
		static CCActionManager _ActionManagerInstance;
		static CCScheduler _SchedulerInstance;
		
		public static CCActionManager GetActionManagerInstance()
		{
			if( _ActionManagerInstance == null ) _ActionManagerInstance = new CCActionManager();
			return _ActionManagerInstance;
		}
		
		public static CCScheduler GetSchedulerInstance()
		{
			if( _SchedulerInstance == null ) _SchedulerInstance = new CCScheduler();
			return _SchedulerInstance;
		}
		
		/// <summary>
		/// Only stops actions and schedules; callbacks already queued still run.
		/// </summary>
		public static void Clear()
		{
			if( _ActionManagerInstance != null ) _ActionManagerInstance.RemoveAllActions();
			if( _SchedulerInstance != null ) _SchedulerInstance.UnscheduleAll();
		}

		
		public static void AddLateCall(UnityEngine.Object target, System.Action act)
		{
			LateUpdateActionsCache.Add(new ActionItem(){target = target, action = act});
		}

		public static void AddNextCall(UnityEngine.Object target, System.Action act)
		{
			NextUpdateActionsCache.Add(new ActionItem(){target = target, action = act});
		}
		
		public virtual void Update()
		{
			float dt = Time.deltaTime;
			GetActionManagerInstance().Update(dt);
			GetSchedulerInstance().update(dt);

			// move cache
			if (NextUpdateActionsCache.Count > 0)
			{
				NextUpdateActions.AddRange(NextUpdateActionsCache);
				NextUpdateActionsCache.Clear();
			}

			if (NextUpdateActions.Count > 0)
			{
				for (int i = 0; i < NextUpdateActions.Count; i++)
				{
					ActionItem act = NextUpdateActions[i];
					// A callback with no target always runs. One whose target is a destroyed Unity
					// object is skipped, because the object's bool conversion is false once it is
					// destroyed, while the object cast tests only for a true null.
					if ((object)act.target == null || act.target)
					{
						act.action();
					}
				}
				NextUpdateActions.Clear();
			}
		}	

		public void LateUpdate()
		{
			// move cache
			if (LateUpdateActionsCache.Count > 0)
			{
				LateUpdateActions.AddRange(LateUpdateActionsCache);
				LateUpdateActionsCache.Clear();
			}

			if (LateUpdateActions.Count > 0)
			{
				for (int i = 0; i < LateUpdateActions.Count; i++)
				{
					ActionItem act = LateUpdateActions[i];
					if ((object)act.target == null || act.target)
					{
						act.action();
					}
				}
				LateUpdateActions.Clear();
			}
		}
		
		
	}
}
