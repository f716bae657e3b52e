/*
 * Turns a message channel for one file descriptor into a Stream. Reads fetch whole chunks through
 * readData and hand them out piece by piece. Writes go straight to writeData, and each call passes
 * the file descriptor. The chunk, chunkOffset and endOfData fields keep the partly used chunk
 * between calls, so each read picks up where the last one stopped. Both timeouts are linked to the
 * caller's token, and the synchronous Read and Write block on the async versions.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.NTsil.Cmep
{
    /// <summary>
    /// A stream over one file descriptor of a CMEP/CMEPP connection: reads take the data chunks that
    /// arrive for it, writes send data messages. An empty chunk ends the data, so a read then
    /// returns 0; a zero-length write sends such an empty chunk.
    /// </summary>
    internal sealed class CmepStream : Stream
    {
        readonly int fileDescriptor;
        readonly Func<int, CancellationToken, Task<byte[]>> readData;
        readonly Func<int, byte[], int, int, CancellationToken, Task> writeData;
        /// <summary>
        /// The chunk starts empty with offset 0, so the first read fetches one.
        /// </summary>
        byte[] chunk = Array.Empty<byte>();
        int chunkOffset;
        /// <summary>
        /// Nothing clears this once it is set, so every later read returns 0 without calling
        /// readData.
        /// </summary>
        bool endOfData;

        public CmepStream(
            int fileDescriptor,
            Func<int, CancellationToken, Task<byte[]>> readData,
            Func<int, byte[], int, int, CancellationToken, Task> writeData)
        {
            this.fileDescriptor = fileDescriptor;
            this.readData = readData ?? throw new ArgumentNullException(nameof(readData));
            this.writeData = writeData ?? throw new ArgumentNullException(nameof(writeData));
        }

        public override bool CanRead => true;
        public override bool CanWrite => true;
        public override bool CanSeek => false;
        public override bool CanTimeout => true;
        /// <summary>
        /// Milliseconds, applied to each readData or writeData call on its own rather than to the
        /// whole operation.
        /// </summary>
        public override int ReadTimeout { get; set; } = Timeout.Infinite;
        public override int WriteTimeout { get; set; } = Timeout.Infinite;
        public override long Length => throw new NotSupportedException();
        public override long Position
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
            => ReadAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();

        public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            // Returns before the fetch loop, so a zero-length read neither waits nor consumes a
            // chunk.
            if (count == 0)
            {
                return 0;
            }
            // Runs only while the current chunk is used up. An empty chunk sets endOfData and ends
            // the loop, so read comes out as 0.
            while (chunkOffset == chunk.Length && !endOfData)
            {
                using (var timeout = CreateTimeout(ReadTimeout, cancellationToken))
                {
                    chunk = await readData(fileDescriptor, timeout.Token).ConfigureAwait(false);
                }
                chunkOffset = 0;
                endOfData = chunk.Length == 0;
            }
            // Example: a 10-byte chunk at offset 6 with count 8 copies 4 bytes, and the next read
            // fetches a new chunk.
            var read = Math.Min(count, chunk.Length - chunkOffset);
            Array.Copy(chunk, chunkOffset, buffer, offset, read);
            chunkOffset += read;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
            => WriteAsync(buffer, offset, count, CancellationToken.None).GetAwaiter().GetResult();

        public override async Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            using (var timeout = CreateTimeout(WriteTimeout, cancellationToken))
            {
                await writeData(fileDescriptor, buffer, offset, count, timeout.Token).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes are handed on at once, so there is nothing buffered to flush.
        /// </summary>
        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();

        /// <summary>
        /// The caller owns the returned source and disposes it; with Timeout.Infinite only the
        /// caller's token can cancel.
        /// </summary>
        private static CancellationTokenSource CreateTimeout(int milliseconds, CancellationToken cancellation)
        {
            var source = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
            if (milliseconds != Timeout.Infinite)
            {
                source.CancelAfter(milliseconds);
            }
            return source;
        }
    }
}
