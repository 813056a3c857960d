// Stand-in for the LZMA SDK's SevenZip.CRC: standard CRC-32, computed by SharpZipLib's Crc32.
using System;
using ICSharpCode.SharpZipLib.Checksum;

namespace SevenZip
{
    public class CRC
    {
        readonly Crc32 _crc = new Crc32();

        public void Update(byte[] data, uint offset, uint size) => _crc.Update(new ArraySegment<byte>(data, (int)offset, (int)size));

        public uint GetDigest() => (uint)_crc.Value;
    }
}
