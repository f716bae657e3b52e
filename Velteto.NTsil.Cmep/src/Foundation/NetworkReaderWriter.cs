/*
 * Wraps a stream to read and write big-endian integers and raw bytes asynchronously. StreamHelper
 * handles the transfer and BinaryPrimitives handles the byte order. The instance owns the stream
 * and disposes it with itself. A read cut short by the end of the stream reaches BinaryPrimitives
 * as a short array and raises ArgumentOutOfRangeException there.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.NTsil.Cmep.Foundation
{
    // Inside the namespace, so StreamHelper binds to Engine.StreamHelper, not Velteto.NTsil.StreamHelper.
    using Velteto.NTsil.Cmep.Engine;

    internal class NetworkReaderWriter: DisposableObject
    {
        public NetworkReaderWriter(Stream stream)
        {
            // A null stream is rejected here, so later calls can use Stream without checks.
            this.Stream = stream ?? throw new ArgumentNullException(nameof(stream));
        }

        protected Stream Stream { get; }

        public async Task<short> ReadInt16(CancellationToken cancellation)
            => BinaryPrimitives.ReadInt16BigEndian(await StreamHelper.ReadAllAsync(this.Stream, 2, cancellation).ConfigureAwait(false));

        public async Task<Int32> ReadInt32(CancellationToken cancellation)
            => BinaryPrimitives.ReadInt32BigEndian(await StreamHelper.ReadAllAsync(this.Stream, 4, cancellation).ConfigureAwait(false));
        public async Task<UInt32> ReadUInt32(CancellationToken cancellation)
            => BinaryPrimitives.ReadUInt32BigEndian(await StreamHelper.ReadAllAsync(this.Stream, 4, cancellation).ConfigureAwait(false));
        public async Task<long> ReadInt64(CancellationToken cancellation)
            => BinaryPrimitives.ReadInt64BigEndian(await StreamHelper.ReadAllAsync(this.Stream, 8, cancellation).ConfigureAwait(false));

        public Task<byte[]> ReadBytes(int count, CancellationToken cancellation)
        {
            // A count of zero returns the shared empty array without touching the stream. A
            // negative count throws from StreamHelper.ReadAllAsync.
            if (count == 0)
                return Task.FromResult(Array.Empty<byte>());
            return StreamHelper.ReadAllAsync(this.Stream, count, cancellation);
        }

        public Task Write(short value, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, BinaryPrimitives.GetBytesBigEndian(value), cancellation);
        public Task Write(Int32 value, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, BinaryPrimitives.GetBytesBigEndian(value), cancellation);
        public Task Write(UInt32 value, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, BinaryPrimitives.GetBytesBigEndian(value), cancellation);
        public Task Write(long value, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, BinaryPrimitives.GetBytesBigEndian(value), cancellation);
        public Task Write(byte[] bytes, CancellationToken cancellation)
            => StreamHelper.WriteAsync(this.Stream, bytes, cancellation);
        /// <summary>
        /// Writes only the first length bytes of the array.
        /// </summary>
        public Task Write(byte[] bytes, int length, CancellationToken cancellation)
            => this.Stream.WriteAsync(bytes, 0, length, cancellation);

        protected override void OnDispose(bool isDisposing)
        {
            // The stream is disposed only when isDisposing is true; the base handling runs in both
            // cases.
            if (isDisposing) this.Stream.Dispose();
            base.OnDispose(isDisposing);
        }
    }
}
