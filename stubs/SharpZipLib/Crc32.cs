// Stand-in for the old SharpZipLib name ICSharpCode.SharpZipLib.Checksums.Crc32, forwarded to the package's ICSharpCode.SharpZipLib.Checksum.Crc32.
using System;

namespace ICSharpCode.SharpZipLib.Checksums
{
    public class Crc32
    {
        readonly ICSharpCode.SharpZipLib.Checksum.Crc32 _crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();

        public long Value => _crc.Value;

        public void Reset() => _crc.Reset();

        public void Update(byte[] buffer, int offset, int count) => _crc.Update(new ArraySegment<byte>(buffer, offset, count));
    }
}
