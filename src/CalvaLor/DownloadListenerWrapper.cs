/*
 * Lets callers supply plain delegates instead of implementing DownloadListener;
 * setDownloadListenerAction stores the three delegates, and each notify method forwards its
 * arguments unchanged to the matching one.
 */
using System;

namespace CalvaLor
{
	/// <summary>
	/// A DownloadListener made of three delegates; a null delegate skips its callback.
	/// </summary>
	public class DownloadListenerWrapper : DownloadListener
	{
		private Action<int, int, string> funcNotifyDownloadStart;
		private Action<int, int, int> funcNotifyDownloadProgress;
		private Action<int, int, string> funcNotifyDownloadEnd;

		/// <summary>
		/// Each call overwrites all three delegates, so one set earlier is lost unless passed
		/// again.
		/// </summary>
		public void setDownloadListenerAction(Action<int, int, string> funcNotifyDownloadStart, Action<int, int, int> funcNotifyDownloadProgress, Action<int, int, string> funcNotifyDownloadEnd)
		{
			this.funcNotifyDownloadStart = funcNotifyDownloadStart;
			this.funcNotifyDownloadProgress = funcNotifyDownloadProgress;
			this.funcNotifyDownloadEnd = funcNotifyDownloadEnd;
		}

		public void notifyDownloadStart(int downloadedCount, int totalSize, string des)
		{
			// Before setDownloadListenerAction runs every delegate is null, so notifications sent
			// that early are silently dropped.
			if (funcNotifyDownloadStart != null)
			{
				funcNotifyDownloadStart(downloadedCount, totalSize, des);
			}
		}

		public void notifyDownloadProgress(int downloadedCount, int totalSize, int speed)
		{
			if (funcNotifyDownloadProgress != null)
			{
				funcNotifyDownloadProgress(downloadedCount, totalSize, speed);
			}
		}

		public void notifyDownloadEnd(int downloadedCount, int totalSize, string des)
		{
			if (funcNotifyDownloadEnd != null)
			{
				funcNotifyDownloadEnd(downloadedCount, totalSize, des);
			}
		}
	}
}
