/*
 * Declares callbacks for a download task's start and end, and each fragment's.
 */
namespace CalvaLor
{
	public interface TaskListener
	{
		void notifyTaskStart(DownloadTask task);
		void notifyFlagmentStart(DownFlagment flagment);
		void notifyFlagmentEnd(DownFlagment flagment);
		void notifyTaskEnd(DownloadTask task);
	}
}
