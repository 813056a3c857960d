namespace CalvaLor
{
	/// <summary>
	/// Download failures: a network or server error, and a login page answering instead of the file.
	/// </summary>
	public interface ExceptionListener
	{
		void notifyDownloadError(int downloadedCount, int totalSize, string des);
		void notifyWebAuth(string des);
	}
}
