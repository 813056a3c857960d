using System;
using System.Collections.Generic;
using System.Threading;

namespace CalvaLor
{
	/// <summary>
	/// A worker thread that runs runAction, then each task of its list in order. An exception ends
	/// the thread with a log line instead of taking the process down.
	/// </summary>
	public class ProxyThread
	{
		private List<ITask> taskList = new List<ITask>();

		public Action runAction { get; set; }

		public List<ITask> getTaskList()
		{
			return taskList;
		}

		public void start()
		{
			Thread thread = new Thread(run);
			thread.IsBackground = true;
			thread.Start();
		}

		private void run()
		{
			try
			{
				if (runAction != null)
				{
					runAction();
				}
				for (int i = 0; i < taskList.Count; i++)
				{
					taskList[i].run();
				}
			}
			catch (Exception e)
			{
				Diagnostic.Error("[ERROR]ProxyThread at:" + e.ToString());
			}
		}
	}
}
