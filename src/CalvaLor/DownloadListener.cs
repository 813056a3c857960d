namespace CalvaLor
{
	/// <summary>
	/// Download callbacks: start (fragment count, total bytes), progress (bytes done, total, KB/s)
	/// and end.
	/// </summary>
	public interface DownloadListener
	{
		void notifyDownloadStart(int downloadedCount, int totalSize, string des);
		void notifyDownloadProgress(int downloadedCount, int totalSize, int speed);
		void notifyDownloadEnd(int downloadedCount, int totalSize, string des);
	}
}
