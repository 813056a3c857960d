using System;
using UnityEngine;

namespace CalvaLor
{
	/// <summary>
	/// Calls back on the main thread every interval seconds while its host object is active.
	/// StopTimer may be called from any thread; the component removes itself on its next frame.
	/// </summary>
	public class Timer : MonoBehaviour
	{
		private EventHandler<TKEventArgs> callback;
		private float interval;
		private bool repeat;
		private bool ignoreTimeScale;
		private float elapsed;
		private volatile bool stopped;

		public static Timer StartTimer(GameObject host, EventHandler<TKEventArgs> callback, float interval, bool repeat, bool ignoreTimeScale)
		{
			Timer timer = host.AddComponent<Timer>();
			timer.callback = callback;
			timer.interval = interval;
			timer.repeat = repeat;
			timer.ignoreTimeScale = ignoreTimeScale;
			return timer;
		}

		public void StopTimer()
		{
			stopped = true;
		}

		void Update()
		{
			if (stopped)
			{
				Destroy(this);
				return;
			}
			elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (elapsed < interval)
			{
				return;
			}
			elapsed = 0f;
			if (!repeat)
			{
				stopped = true;
			}
			if (callback != null)
			{
				callback(this, new TKEventArgs());
			}
		}
	}
}
