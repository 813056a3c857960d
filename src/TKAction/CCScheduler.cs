using System;
using System.Collections.Generic;

namespace TKAction
{
	/// <summary>
	/// Timers of nodes: a selector scheduled once is called with the frame time when its delay has
	/// passed, then removed.
	/// </summary>
	public class CCScheduler
	{
		private class Timer
		{
			public CCNode target;
			public Action<float> selector;
			public float delay;
			public float elapsed;
		}

		private readonly List<Timer> timers = new List<Timer>();

		public void ScheduleOnce(CCNode target, Action<float> selector, float delay)
		{
			timers.Add(new Timer { target = target, selector = selector, delay = delay });
		}

		public void update(float dt)
		{
			// The count is taken at the start, so a timer scheduled by a selector during this
			// update first counts time on the next one.
			int count = timers.Count;
			for (int i = 0; i < count && i < timers.Count; i++)
			{
				Timer timer = timers[i];
				if (timer == null)
					continue;
				timer.elapsed += dt;
				if (timer.elapsed >= timer.delay)
				{
					// The slot is emptied before the call, so a selector that unschedules or
					// updates again cannot run this timer twice.
					timers[i] = null;
					timer.selector(dt);
				}
			}
			// Empty slots are removed only here, after the loop, so indices stay valid while
			// timers run.
			timers.RemoveAll(t => t == null);
		}

		public void UnscheduleAllForTarget(CCNode target)
		{
			// Slots are nulled rather than removed, so this can be called from a selector during
			// update.
			for (int i = 0; i < timers.Count; i++)
			{
				if (timers[i] != null && timers[i].target == target)
					timers[i] = null;
			}
		}

		public void UnscheduleAll()
		{
			for (int i = 0; i < timers.Count; i++)
				timers[i] = null;
		}
	}
}
