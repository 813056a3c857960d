using System;
using System.IO;
using System.Collections.Generic;

namespace CalvaLor
{
	/// <summary>
	/// Splits a download into fragments of flagmentSize bytes (the last one shorter), hands free
	/// fragments to the worker tasks, counts the saved bytes and the speed, and writes or reads the
	/// progress of every fragment (the .ccfg file).
	/// </summary>
	public class FlagmentManager
	{
		/// <summary>
		/// Set by close(); workers stop after their current read.
		/// </summary>
		public volatile bool Exit;

		private int totalSize;
		private int flagmentSize;
		private List<DownFlagment> flagments = new List<DownFlagment>();
		private List<DownFlagment> downloading = new List<DownFlagment>();
		private long lastSpeedTicks;
		private int lastSpeedCount;

		public FlagmentManager(int totalSize, int flagmentSize)
		{
			init(totalSize, flagmentSize);
		}

		private void init(int totalSize, int flagmentSize)
		{
			this.totalSize = totalSize;
			this.flagmentSize = flagmentSize;
			flagments.Clear();
			if (flagmentSize <= 0)
			{
				return;
			}
			for (int start = 0; start < totalSize; start += flagmentSize)
			{
				int end = Math.Min(start + flagmentSize, totalSize) - 1;
				flagments.Add(new DownFlagment(flagments.Count, start, end));
			}
		}

		/// <summary>
		/// Loads the progress saved for idHash; false when the file was written for another URL or
		/// does not fit.
		/// </summary>
		public bool DeserializeFromFile(string cfg, int idHash)
		{
			using (BinaryReader reader = new BinaryReader(File.OpenRead(cfg)))
			{
				if (reader.ReadInt32() != idHash)
				{
					return false;
				}
				int size = reader.ReadInt32();
				int flagSize = reader.ReadInt32();
				int count = reader.ReadInt32();
				init(size, flagSize);
				if (size <= 0 || count != flagments.Count)
				{
					return false;
				}
				for (int i = 0; i < count; i++)
				{
					int done = reader.ReadInt32();
					flagments[i].addDownloadCount(Math.Max(0, Math.Min(done, flagments[i].mFlagmentSizeTotal)));
				}
			}
			return true;
		}

		public void SerializeToFile(string cfg, int idHash)
		{
			try
			{
				using (BinaryWriter writer = new BinaryWriter(File.Create(cfg)))
				{
					writer.Write(idHash);
					writer.Write(totalSize);
					writer.Write(flagmentSize);
					writer.Write(flagments.Count);
					for (int i = 0; i < flagments.Count; i++)
					{
						writer.Write(flagments[i].getDownloadCount());
					}
				}
			}
			catch (Exception e)
			{
				Diagnostic.Error("[ERROR]SerializeToFile:" + cfg + " at:" + e.ToString());
			}
		}

		/// <summary>
		/// The next fragment that is neither complete nor taken by another task, now taken; null
		/// when none is left.
		/// </summary>
		public DownFlagment getFreeFlagment()
		{
			lock (downloading)
			{
				foreach (DownFlagment f in flagments)
				{
					if (f.getDownloadCount() < f.mFlagmentSizeTotal && !downloading.Contains(f))
					{
						downloading.Add(f);
						return f;
					}
				}
			}
			return null;
		}

		public void releaseFlagment(DownFlagment flagment)
		{
			lock (downloading)
			{
				downloading.Remove(flagment);
			}
		}

		public int getDownloadingFlagmentCount()
		{
			lock (downloading)
			{
				return downloading.Count;
			}
		}

		public int getTotalSize()
		{
			return totalSize;
		}

		public int getFlagmentCount()
		{
			return flagments.Count;
		}

		public int getDownloadedCount()
		{
			int count = 0;
			for (int i = 0; i < flagments.Count; i++)
			{
				count += flagments[i].getDownloadCount();
			}
			return count;
		}

		/// <summary>
		/// KB per second since the previous call (0 on the first).
		/// </summary>
		public int getNetworkSpeed()
		{
			long now = DateTime.Now.Ticks;
			int count = getDownloadedCount();
			int speed = 0;
			if (lastSpeedTicks > 0 && now > lastSpeedTicks)
			{
				speed = (int)((count - lastSpeedCount) * 10000000L / (now - lastSpeedTicks) / 1024);
			}
			lastSpeedTicks = now;
			lastSpeedCount = count;
			return speed;
		}

		public void close()
		{
			Exit = true;
		}
	}
}
