/*
 * Encodes and decodes the length-prefixed parameter format carried on the stream: a 4-byte
 * big-endian length followed by the value bytes. Integers use their big-endian form. Strings get a
 * terminating NUL, and each UTF-16 code unit is widened to four bytes with two leading zero bytes.
 * GetByteCount and GetParamByteCount give the sizes GetBytesParam produces, so a caller can size a
 * frame before writing it.
 */
using System;
using System.Text;
using System.Linq;

namespace Velteto.NTsil.Cmep.Engine
{
    internal static class CmepPrimitives
    {
        /// <summary>
        /// Big-endian UTF-16 with no byte order mark, so GetBytes emits only the characters.
        /// </summary>
        private static readonly Encoding encoding = new UnicodeEncoding(true, false);

        private const int endCharByteCount = 4;

        /// <summary>
        /// The literal 2 is an int, so the prefix itself is the 4-byte Int32 form 00 00 00 02. It
        /// is followed by the two value bytes, six bytes in all.
        /// </summary>
        public static byte[] GetBytesParam(short value)
            => BinaryPrimitives.GetBytesBigEndian(2).Concat(BinaryPrimitives.GetBytesBigEndian(value)).ToArray();
        public static byte[] GetBytesParam(Int32 value)
            => BinaryPrimitives.GetBytesBigEndian(4).Concat(BinaryPrimitives.GetBytesBigEndian(value)).ToArray();
        public static byte[] GetBytesParam(UInt32 value)
            => BinaryPrimitives.GetBytesBigEndian(4).Concat(BinaryPrimitives.GetBytesBigEndian(value)).ToArray();
        public static byte[] GetBytesParam(long value)
            => BinaryPrimitives.GetBytesBigEndian(8).Concat(BinaryPrimitives.GetBytesBigEndian(value)).ToArray();
        public static byte[] GetBytesParam(string value)
        {
            value = value + "\0";
            // Each UTF-16 code unit takes four bytes on the wire, hence twice the encoded count.
            // For "A", the string "A\0" encodes to 4 bytes, so the length is 8 and the array is 12
            // bytes.
            int valueByteCount = encoding.GetByteCount(value) * 2;
            var bytes = new byte[4 + valueByteCount];
            System.Array.Copy(BinaryPrimitives.GetBytesBigEndian(valueByteCount), bytes, 4);
            int charCount = encoding.GetBytes(value, 0, value.Length, bytes, 4) / 2;
            // Widening runs from the last code unit down because unit i moves to offset 4i; done
            // forward, it would overwrite units not yet moved. For "A", the bytes after the prefix
            // go from 00 41 00 00 00 00 00 00 to 00 00 00 41 00 00 00 00.
            for (int i = charCount - 1; i >= 0; i--)
            {
                bytes[i * 4 + 3 + 4] = bytes[i * 2 + 1 + 4];
                bytes[i * 2 + 1 + 4] = 0;
                bytes[i * 4 + 2 + 4] = bytes[i * 2 + 0 + 4];
                bytes[i * 2 + 0 + 4] = 0;
            }
            return bytes;
        }
        public static byte[] GetBytesParam(this object value)
        {
            // A null value becomes just a zero length prefix, four zero bytes, with no payload.
            // Types other than those tested below, UInt32 included, throw NotSupportedException.
            if (value == null)
                return BinaryPrimitives.GetBytesBigEndian(0);
            if (value is Int32)
                return GetBytesParam((Int32)value);
            if (value is string)
                return GetBytesParam((string)value);
            if (value is short)
                return GetBytesParam((short)value);
            if (value is long)
                return GetBytesParam((long)value);
            throw new NotSupportedException(value.GetType().Name);
        }

        public static int GetByteCount(object value)
        {
            if (value == null) return 0;
            if (value is Int32) return 4;
            // The +4 accounts for the NUL terminator that GetBytesParam appends, so this equals
            // the payload length written after the prefix.
            if (value is string s) return encoding.GetByteCount(s) * 2 + 4;
            if (value is short) return 2;
            if (value is long) return 8;
            throw new NotSupportedException(value.GetType().Name);
        }
        public static int GetParamByteCount(this object value)
        {
            return 4 + GetByteCount(value);
        }

        /// <summary>
        /// source holds the whole parameter: the 4-byte length at offset 0 must equal the expected
        /// size before the value at offset 4 is read.
        /// </summary>
        public static short ReadInt16Param(byte[] source)
        {
            Int32 sizeToRead = BinaryPrimitives.ReadInt32BigEndian(source, 0);
            if (sizeToRead != sizeof(short)) throw new ArgumentException("Wrong parameter length: " + sizeToRead.ToString());
            return BinaryPrimitives.ReadInt16BigEndian(source, 4);
        }
        public static Int32 ReadInt32Param(byte[] source)
        {
            Int32 sizeToRead = BinaryPrimitives.ReadInt32BigEndian(source, 0);
            if (sizeToRead != sizeof(Int32)) throw new ArgumentException("Wrong parameter length: " + sizeToRead.ToString());
            return BinaryPrimitives.ReadInt32BigEndian(source, 4);
        }
        public static UInt32 ReadUInt32Param(byte[] source)
        {
            Int32 sizeToRead = BinaryPrimitives.ReadInt32BigEndian(source, 0);
            if (sizeToRead != sizeof(UInt32)) throw new ArgumentException("Wrong parameter length: " + sizeToRead.ToString());
            return BinaryPrimitives.ReadUInt32BigEndian(source, 4);
        }
        public static Int64 ReadInt64Param(byte[] source)
        {
            Int32 sizeToRead = BinaryPrimitives.ReadInt32BigEndian(source, 0);
            if (sizeToRead != sizeof(Int64)) throw new ArgumentException("Wrong parameter length: " + sizeToRead.ToString());
            return BinaryPrimitives.ReadInt64BigEndian(source, 4);
        }
        public static string ReadStringParam(byte[] source)
        {
            // source holds only the payload, without its length prefix. Subtracting 4 drops the
            // widened terminator, and halving maps four wire bytes to two UTF-16 bytes. An 8-byte
            // payload for "A" gives 2 bytes, taken from bytes 2 and 3 of each group.
            byte[] oldCharBytes = new byte[(source.Length - 4) / 2];
            for (int i = 0; i < oldCharBytes.Length / 2; i++)
            {
                oldCharBytes[i * 2 + 1] = source[i * 4 + 3];
                oldCharBytes[i * 2 + 0] = source[i * 4 + 2];
            }
            return encoding.GetString(oldCharBytes);
        }
    }
}
