using System.Threading;

namespace CalvaLor
{
	/// <summary>
	/// One byte range [mStartRange, mEndRange] of a download and how many of its bytes are saved.
	/// </summary>
	public class DownFlagment
	{
		public int mFlagmentIndex;
		public int mStartRange;
		public int mEndRange;
		public int mFlagmentSizeTotal;
		private int mDownloadCount;

		public DownFlagment(int index, int startRange, int endRange)
		{
			mFlagmentIndex = index;
			mStartRange = startRange;
			mEndRange = endRange;
			mFlagmentSizeTotal = endRange - startRange + 1;
		}

		public int getDownloadCount()
		{
			return Volatile.Read(ref mDownloadCount);
		}

		public void addDownloadCount(int count)
		{
			Interlocked.Add(ref mDownloadCount, count);
		}
	}
}
