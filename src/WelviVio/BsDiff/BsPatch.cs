using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;

namespace WelviVio.BsDiff
{
	/// <summary>
	/// Managed bspatch for when the native library is absent: applies a BSDIFF40 patch (header,
	/// then bzip2 control, diff and extra blocks) to an old file without its zip comment and
	/// writes the new one.
	/// </summary>
	public static class BsPatch
	{
		private const int HEADER_SIZE = 32;

		/// <summary>
		/// args: old file, new file, patch file. A corrupt patch throws InvalidDataException.
		/// </summary>
		public static void Patch(string[] args)
		{
			string oldFile = args[0];
			string newFile = args[1];
			string patchFile = args[2];

			byte[] header = new byte[HEADER_SIZE];
			using (FileStream patch = File.OpenRead(patchFile))
			{
				patch.ReadExactly(header, 0, HEADER_SIZE);
			}
			if (Encoding.ASCII.GetString(header, 0, 8) != "BSDIFF40")
			{
				throw new InvalidDataException("Corrupt patch: no BSDIFF40 header");
			}
			long controlLength = ReadInt64(header, 8);
			long diffLength = ReadInt64(header, 16);
			long newSize = ReadInt64(header, 24);
			if (controlLength < 0 || diffLength < 0 || newSize < 0)
			{
				throw new InvalidDataException("Corrupt patch: bad header");
			}

			// As the native composite with stripComment: the old package is patched as if its zip
			// comment (the channel id) were empty.
			MemoryStream old = new MemoryStream(File.ReadAllBytes(oldFile));
			if (BinaryPatchUtility.GetComment(old) != null)
			{
				BinaryPatchUtility.SetComment(old, null);
			}
			byte[] oldData = old.ToArray();
			BinaryPatchUtility.SetCompositeSize(0);
			using (Stream control = OpenBlock(patchFile, HEADER_SIZE))
			using (Stream diff = OpenBlock(patchFile, HEADER_SIZE + controlLength))
			using (Stream extra = OpenBlock(patchFile, HEADER_SIZE + controlLength + diffLength))
			using (FileStream output = File.Create(newFile))
			{
				byte[] triple = new byte[24];
				byte[] buffer = new byte[64 * 1024];
				long oldPos = 0;
				long newPos = 0;
				while (newPos < newSize)
				{
					control.ReadExactly(triple, 0, 24);
					long addLength = ReadInt64(triple, 0);
					long copyLength = ReadInt64(triple, 8);
					long seek = ReadInt64(triple, 16);
					if (addLength < 0 || copyLength < 0 || newPos + addLength + copyLength > newSize)
					{
						throw new InvalidDataException("Corrupt patch: bad control block");
					}

					// Diff bytes are added to the old bytes at oldPos; old bytes out of range count as 0.
					while (addLength > 0)
					{
						int n = (int)Math.Min(buffer.Length, addLength);
						diff.ReadExactly(buffer, 0, n);
						for (int i = 0; i < n; i++)
						{
							long o = oldPos + i;
							if (o >= 0 && o < oldData.Length)
							{
								buffer[i] += oldData[o];
							}
						}
						output.Write(buffer, 0, n);
						oldPos += n;
						newPos += n;
						addLength -= n;
						BinaryPatchUtility.SetCompositeSize(newPos);
					}

					// Extra bytes are copied as they are.
					while (copyLength > 0)
					{
						int n = (int)Math.Min(buffer.Length, copyLength);
						extra.ReadExactly(buffer, 0, n);
						output.Write(buffer, 0, n);
						newPos += n;
						copyLength -= n;
						BinaryPatchUtility.SetCompositeSize(newPos);
					}
					oldPos += seek;
				}
			}
		}

		private static Stream OpenBlock(string patchFile, long offset)
		{
			FileStream stream = File.OpenRead(patchFile);
			stream.Position = offset;
			return new BZip2InputStream(stream);
		}

		/// <summary>
		/// bsdiff's offtin: 8 bytes little-endian magnitude, the top bit of the last byte the sign.
		/// </summary>
		private static long ReadInt64(byte[] b, int offset)
		{
			long value = b[offset + 7] & 0x7F;
			for (int i = 6; i >= 0; i--)
			{
				value = value * 256 + b[offset + i];
			}
			return (b[offset + 7] & 0x80) != 0 ? -value : value;
		}
	}
}
