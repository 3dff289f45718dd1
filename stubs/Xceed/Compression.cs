// Stands in for Xceed's compression library (Xceed.Compression.Formats): the licence key property,
// XceedCompressedStreamEx.Compress/Decompress (deflate through System.IO.Compression) and
// ChecksumStream.CalculateCrc32 (standard CRC-32 through System.IO.Hashing).
using System;
using System.IO;
using System.IO.Compression;
using System.IO.Hashing;

namespace Xceed.Compression.Formats
{
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    public static class XceedCompressedStreamEx
    {
        public static byte[] Compress(byte[] buffer)
        {
            using (var output = new MemoryStream())
            {
                using (var deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    deflate.Write(buffer, 0, buffer.Length);
                }
                return output.ToArray();
            }
        }

        public static byte[] Decompress(byte[] buffer)
        {
            using (var deflate = new DeflateStream(new MemoryStream(buffer), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                deflate.CopyTo(output);
                return output.ToArray();
            }
        }
    }

    public static class ChecksumStream
    {
        /// <summary>
        /// Standard CRC-32 of count bytes from offset. Only a fresh checksum (previousCrc 0) is
        /// supported, as System.IO.Hashing's Crc32 cannot start from an earlier value.
        /// </summary>
        public static int CalculateCrc32(byte[] buffer, int offset, int count, int previousCrc)
        {
            if (previousCrc != 0)
                throw new NotSupportedException("Continuing a CRC-32 from a previous value is not supported.");
            return unchecked((int)Crc32.HashToUInt32(new ReadOnlySpan<byte>(buffer, offset, count)));
        }
    }
}
