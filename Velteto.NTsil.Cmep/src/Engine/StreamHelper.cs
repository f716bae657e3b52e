/*
 * Reads an exact byte count from a stream, tolerating partial reads, and writes whole arrays.
 * Reads up to ChunkSize fill one array of the requested size, while larger reads collect
 * fixed-size chunks in a MemoryStream. Both paths stop early when the stream ends and return only
 * the bytes received, so callers must check the length.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.NTsil.Cmep.Engine
{
    internal static class StreamHelper
    {
        private const int ChunkSize = 81920;

        public static async Task<byte[]> ReadAllAsync(Stream stream, int readCount, CancellationToken cancellation)
        {
            if (readCount < 0)
                throw new ArgumentOutOfRangeException(nameof(readCount));
            // Larger requests avoid allocating the full size up front. For example, 100000 bytes
            // are read as at most 81920, then 18080.
            if (readCount > ChunkSize)
                return await ReadInChunksAsync(stream, readCount, cancellation).ConfigureAwait(false);
            var bytes = new byte[readCount];
            var count = await ReadAllAsync(stream, bytes, 0, cancellation).ConfigureAwait(false);
            // Fewer bytes arrived before the end of the stream, so the result is trimmed to the
            // count received.
            if (count != readCount)
            {
                var smallerArray = new byte[count];
                System.Array.Copy(bytes, smallerArray, count);
                return smallerArray;
            }
            return bytes;
        }
        public static Task WriteAsync(Stream stream, byte[] value, CancellationToken cancellation)
            => stream.WriteAsync(value, 0, value.Length, cancellation);

        private static async Task<byte[]> ReadInChunksAsync(Stream stream, int readCount, CancellationToken cancellation)
        {
            var chunk = new byte[ChunkSize];
            using (var collected = new MemoryStream())
            {
                int remaining = readCount;
                while (remaining > 0)
                {
                    int read = await stream.ReadAsync(chunk, 0, Math.Min(chunk.Length, remaining), cancellation).ConfigureAwait(false);
                    if (read == 0)
                        break;
                    collected.Write(chunk, 0, read);
                    remaining -= read;
                }
                return collected.ToArray();
            }
        }

        /// <summary>
        /// Loops because ReadAsync may return fewer bytes than asked for. It returns how many bytes
        /// were read from offset onward and stops when a read returns 0.
        /// </summary>
        private static async Task<int> ReadAllAsync(Stream stream, byte[] buffer, int offset, CancellationToken cancellation)
        {
            int initialOffset = offset;
            while(offset < buffer.Length)
            {
                int readCount = await stream.ReadAsync(buffer, offset, (buffer.Length - offset), cancellation).ConfigureAwait(false);
                if (readCount == 0)
                    break;
                offset += readCount;
            }
            return offset - initialOffset;
        }
    }
}
