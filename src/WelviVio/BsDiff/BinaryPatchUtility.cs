using System;
using System.IO;
using System.Threading;

namespace WelviVio.BsDiff
{
	/// <summary>
	/// Package tools for the update: the progress of the running patch, and the comment of a zip
	/// archive (an apk keeps its channel id there), read or written in the end-of-central-directory
	/// record.
	/// </summary>
	public static class BinaryPatchUtility
	{
		private const int EOCD_SIZE = 22;
		private const int MAX_COMMENT = 0xFFFF;
		private static long compositeSize;

		/// <summary>
		/// Bytes of the new file that BsPatch has written so far.
		/// </summary>
		public static long GetCompositeSize()
		{
			return Interlocked.Read(ref compositeSize);
		}

		internal static void SetCompositeSize(long size)
		{
			Interlocked.Exchange(ref compositeSize, size);
		}

		/// <summary>
		/// The archive comment, or null when it is empty or the stream is no zip archive.
		/// </summary>
		public static byte[] GetComment(Stream stream)
		{
			long eocd = FindEndOfCentralDirectory(stream);
			int length = (int)(stream.Length - eocd - EOCD_SIZE);
			if (eocd < 0 || length <= 0)
			{
				return null;
			}
			byte[] comment = new byte[length];
			stream.Position = eocd + EOCD_SIZE;
			stream.ReadExactly(comment, 0, length);
			return comment;
		}

		/// <summary>
		/// Replaces the archive comment; null or empty removes it.
		/// </summary>
		public static void SetComment(Stream stream, byte[] comment)
		{
			int length = comment == null ? 0 : comment.Length;
			if (length > MAX_COMMENT)
			{
				throw new ArgumentException("comment longer than " + MAX_COMMENT + " bytes");
			}
			long eocd = FindEndOfCentralDirectory(stream);
			if (eocd < 0)
			{
				throw new InvalidDataException("no zip end of central directory record");
			}
			stream.Position = eocd + EOCD_SIZE - 2;
			stream.WriteByte((byte)length);
			stream.WriteByte((byte)(length >> 8));
			if (length > 0)
			{
				stream.Write(comment, 0, length);
			}
			stream.SetLength(eocd + EOCD_SIZE + length);
			stream.Flush();
		}

		/// <summary>
		/// Position of the end record: the last "PK\5\6" whose comment length reaches exactly to
		/// the end of the stream; -1 when there is none.
		/// </summary>
		private static long FindEndOfCentralDirectory(Stream stream)
		{
			long length = stream.Length;
			int tail = (int)Math.Min(length, EOCD_SIZE + MAX_COMMENT);
			byte[] buffer = new byte[tail];
			stream.Position = length - tail;
			stream.ReadExactly(buffer, 0, tail);
			for (int i = tail - EOCD_SIZE; i >= 0; i--)
			{
				if (buffer[i] == 0x50 && buffer[i + 1] == 0x4b && buffer[i + 2] == 0x05 && buffer[i + 3] == 0x06
					&& (buffer[i + 20] | buffer[i + 21] << 8) == tail - i - EOCD_SIZE)
				{
					return length - tail + i;
				}
			}
			return -1;
		}
	}
}
