using System;
using System.Buffers.Binary;
using System.IO.Hashing;

namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// Frame checks: byte 5 of the header is the XOR of header bytes 0 to 4; the last four bytes are
    /// the big-endian CRC-32 of everything before them.
    /// </summary>
    internal static class ChecksumHelper
    {
        private const int headerChecksumIndex = OMBlueSession.messageHeaderLength - 1;

        public static void ApplyChecksum(Span<byte> message)
        {
            message[headerChecksumIndex] = GetHeaderChecksum(message);
            BinaryPrimitives.WriteUInt32BigEndian(message[^OMBlueSession.messageCrcLength..], Crc32.HashToUInt32(message[..^OMBlueSession.messageCrcLength]));
        }

        /// <summary>
        /// data starts with a header; anything after it is not looked at.
        /// </summary>
        public static bool VerifyHeaderChecksum(ReadOnlySpan<byte> data)
            => data[headerChecksumIndex] == GetHeaderChecksum(data);

        public static bool VerifyMessageChecksum(ReadOnlySpan<byte> message)
            => BinaryPrimitives.ReadUInt32BigEndian(message[^OMBlueSession.messageCrcLength..]) == Crc32.HashToUInt32(message[..^OMBlueSession.messageCrcLength]);

        private static byte GetHeaderChecksum(ReadOnlySpan<byte> data)
        {
            byte checksum = 0;
            foreach (byte value in data[..headerChecksumIndex])
                checksum ^= value;
            return checksum;
        }
    }
}
