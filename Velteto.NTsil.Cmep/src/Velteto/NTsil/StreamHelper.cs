using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.NTsil
{
    internal static class StreamHelper
    {
        /// <summary>
        /// Reads data from a stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="count">The amount of bytes to read.</param>
        /// <param name="cancellation">The cancellation token.</param>
        /// <returns>A <see cref="Task{TResult}"/> representing the result of the asynchronous operation.</returns>
        public static async Task<byte[]> ReadAllAsync(
            this Stream stream,
            int count,
            CancellationToken cancellation)
        {
            // A zero count returns the shared empty array without touching the stream.
            if (count == 0)
                return Array.Empty<byte>();

            byte[] result = new byte[count];
            int read = 0;
            // ReadAsync may return fewer bytes than requested, so loop until exactly count bytes
            // have arrived.
            while (read < count)
            {
                // Each read fills the remainder: with count 10 and 4 already read, it asks for 6
                // at offset 4.
                int x = await stream.ReadAsync(result, read, count - read, cancellation).ConfigureAwait(false);
                // Zero bytes means the stream ended early; a partial buffer is never returned.
                if (x == 0)
                    throw new EndOfStreamException("Unable to read beyond EOF.");
                read += x;
            }
            return result;
        }

        /// <summary>
        /// Writes the specified bytes into the stream.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="bytes">The bytes.</param>
        /// <param name="cancellation">The cancellation token.</param>
        /// <returns>A <see cref="Task"/> representing the result of the asynchronous operation.</returns>
        public static Task WriteAsync(
            this Stream stream,
            byte[] bytes,
            CancellationToken cancellation)
            => stream.WriteAsync(bytes, 0, bytes.Length, cancellation);
    }
}
