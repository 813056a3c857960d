namespace CalvaLor
{
	/// <summary>
	/// A worker's job: takes free fragments from the manager one by one and downloads each into the
	/// temp file. A fragment that fails without an error report is tried again; after RETRY_TIMES
	/// failures in a row the task reports a network error and stops.
	/// </summary>
	public class DownloadTask : ITask
	{
		private const int RETRY_TIMES = 3;
		private string url;
		private string tempPath;
		private FlagmentManager flagmentManager;
		private TaskListener taskListener;
		private ExceptionListener exceptionListener;

		public DownloadTask(string url, string tempPath, FlagmentManager flagmentManager, TaskListener taskListener, ExceptionListener exceptionListener)
		{
			this.url = url;
			this.tempPath = tempPath;
			this.flagmentManager = flagmentManager;
			this.taskListener = taskListener;
			this.exceptionListener = exceptionListener;
		}

		public void run()
		{
			taskListener.notifyTaskStart(this);
			HttpDownloader downloader = new HttpDownloader();
			int failTimes = 0;
			DownFlagment flagment;
			while (!flagmentManager.Exit && (flagment = flagmentManager.getFreeFlagment()) != null)
			{
				taskListener.notifyFlagmentStart(flagment);
				bool isOK = downloader.startDownloadFile(url, tempPath, flagment, flagmentManager, exceptionListener);
				bool complete = flagment.getDownloadCount() >= flagment.mFlagmentSizeTotal;
				flagmentManager.releaseFlagment(flagment);
				if (isOK && complete)
				{
					failTimes = 0;
					taskListener.notifyFlagmentEnd(flagment);
				}
				else if (!flagmentManager.Exit && ++failTimes >= RETRY_TIMES)
				{
					exceptionListener.notifyDownloadError(flagmentManager.getDownloadedCount(), flagmentManager.getTotalSize(), "网络连接异常，请检查网络后重试！");
					break;
				}
			}
			taskListener.notifyTaskEnd(this);
		}
	}
}
