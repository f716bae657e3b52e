/*
 * Converts short, Int32, UInt32 and long values to and from big-endian byte arrays, whatever the
 * machine's own byte order is. On little-endian hosts the bytes are built or assembled by
 * shifting, with the most significant byte first. On big-endian hosts BitConverter already gives
 * that order. The object overloads dispatch on the boxed runtime type, so callers holding untyped
 * parameter values get the same encoding and a matching byte count.
 */
using System;

namespace Velteto.NTsil.Cmep.Engine
{
    internal static class BinaryPrimitives
    {
        public static byte[] GetBytesBigEndian(short value)
        {
            // Example: 0x1234 becomes { 0x12, 0x34 }. The cast to byte keeps only the low eight
            // bits of each shifted value.
            if (System.BitConverter.IsLittleEndian)
                return new byte[]
                {
                    (byte)(value >> 8),
                    (byte)value,
                };
            else
                return System.BitConverter.GetBytes(value);
        }
        public static byte[] GetBytesBigEndian(Int32 value)
        {
            // Right-shifting a negative value fills with sign bits, but each cast to byte keeps
            // only the low eight bits, so -2 still yields FF FF FF FE.
            if (System.BitConverter.IsLittleEndian)
                return new byte[]
                {
                    (byte)(value >> 24),
                    (byte)(value >> 16),
                    (byte)(value >> 8),
                    (byte)(value >> 0),
                };
            else
                return System.BitConverter.GetBytes(value);
        }
        public static byte[] GetBytesBigEndian(UInt32 value)
        {
            if (System.BitConverter.IsLittleEndian)
                return new byte[]
                {
                    (byte)(value >> 24),
                    (byte)(value >> 16),
                    (byte)(value >> 8),
                    (byte)(value >> 0),
                };
            else
                return System.BitConverter.GetBytes(value);
        }
        public static byte[] GetBytesBigEndian(long value)
        {
            if (System.BitConverter.IsLittleEndian)
                return new byte[]
                {
                    (byte)(value >> 56),
                    (byte)(value >> 48),
                    (byte)(value >> 40),
                    (byte)(value >> 32),
                    (byte)(value >> 24),
                    (byte)(value >> 16),
                    (byte)(value >> 8),
                    (byte)(value >> 0),
                };
            else
                return System.BitConverter.GetBytes(value);
        }

        /// <summary>
        /// o is the index of the first of the two bytes. Fewer than two bytes from o onward raises
        /// ArgumentOutOfRangeException, so a short read from the stream fails here instead of
        /// producing a value.
        /// </summary>
        public static short ReadInt16BigEndian(byte[] source, int o = 0)
        {
            if (source.Length - o < 2)
                throw new ArgumentOutOfRangeException(nameof(source), "Argument length is wrong");
            if (!System.BitConverter.IsLittleEndian)
                return System.BitConverter.ToInt16(source, 0);
            // Bytes widen to int before shifting, so { 0xFF, 0xFE } forms 0xFFFE, and the cast to
            // short reinterprets it as -2.
            return (short)((source[1 + o] << 0) |
                           (source[0 + o] << 8));
        }
        public static Int32 ReadInt32BigEndian(byte[] source, int o = 0)
        {
            if (source.Length - o < 4)
                throw new ArgumentOutOfRangeException(nameof(source), "Argument length is wrong");
            if (!System.BitConverter.IsLittleEndian)
                return System.BitConverter.ToInt32(source, 0);
            return (Int32)((source[3 + o] <<  0) |
                           (source[2 + o] <<  8) |
                           (source[1 + o] << 16) |
                           (source[0 + o] << 24));
        }
        public static UInt32 ReadUInt32BigEndian(byte[] source, int o = 0)
        {
            if (source.Length < 4)
                throw new ArgumentOutOfRangeException(nameof(source), "Argument length is wrong");
            if (!System.BitConverter.IsLittleEndian)
                return System.BitConverter.ToUInt32(source, 0);
            // The shifts are done in int, and the final cast to uint reinterprets the bits. A
            // leading byte of 0x80 or above therefore gives a value above Int32.MaxValue, not a
            // negative one.
            return (uint)((int)(source[3 + o] <<  0) |
                          (int)(source[2 + o] <<  8) |
                          (int)(source[1 + o] << 16) |
                          (int)(source[0 + o] << 24));
        }
        public static Int64 ReadInt64BigEndian(byte[] source, int o = 0)
        {
            if (source.Length - o < 8)
                throw new ArgumentOutOfRangeException(nameof(source), "Argument length is wrong");
            if (!System.BitConverter.IsLittleEndian)
                return System.BitConverter.ToInt64(source, 0);
            // The eight bytes are assembled as two 32-bit halves, each reinterpreted as uint so
            // that combining them cannot sign-extend. u1 holds bytes o to o+3 and becomes the high
            // word, and u0 holds bytes o+4 to o+7.
            uint u1 = (uint)(
                (int)(source[3 + o] <<  0) |
                (int)(source[2 + o] <<  8) |
                (int)(source[1 + o] << 16) |
                (int)(source[0 + o] << 24));
            uint u0 = (uint)(
                (int)(source[7 + o] <<  0) |
                (int)(source[6 + o] <<  8) |
                (int)(source[5 + o] << 16) |
                (int)(source[4 + o] << 24));
            return ((long)u1 << 32) | (long)u0;
        }
        /// <summary>
        /// Returns the encoded size of a boxed value, matching the length GetBytesBigEndian(object)
        /// produces for it. Null or any other type throws NotSupportedException, whose message is
        /// the type name or "null".
        /// </summary>
        public static int GetByteCount(object value)
        {
            if (value is Int32)
                return 4;
            if (value is UInt32)
                return 4;
            if (value is short)
                return 2;
            if (value is long)
                return 8;
            throw new NotSupportedException(value?.GetType().Name ?? "null");
        }
        /// <summary>
        /// The type tests are exact, so a boxed Int32 does not match short or long. A value must be
        /// boxed as the width it is meant to be written with.
        /// </summary>
        public static byte[] GetBytesBigEndian(object value)
        {
            if (value is Int32)
                return GetBytesBigEndian((Int32)value);
            if (value is UInt32)
                return GetBytesBigEndian((UInt32)value);
            if (value is short)
                return GetBytesBigEndian((short)value);
            if (value is long)
                return GetBytesBigEndian((long)value);
            throw new NotSupportedException(value?.GetType().Name ?? "null");
        }
    }
}
