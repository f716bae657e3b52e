/*
 * Carries one port's byte stream over a session. The session pushes each received payload into
 * ReceivedData, which queues a copy in an unbounded channel. The nested stream drains that queue
 * and keeps any part that a read buffer could not take. Writes are cut into frames within the
 * frame size limit and sent one after another through the session. Close is the single end point:
 * it completes the queue so reads return 0, cancels a pending ConnectCompletion, and reports the
 * channel to its owner.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// One port opened on a session, numbered by the info byte of its frames. Stream reads take the
    /// payloads of received Data/DataPart frames in order and end (return 0) once the channel is
    /// closed; writes go out as reliable frames, DataPart for all but the last piece of a write.
    /// </summary>
    public sealed class OMBlueChannel
    {
        /// <summary>
        /// This keeps a whole frame, header plus payload plus CRC, within ushort.MaxValue bytes.
        /// </summary>
        private const int maxPayloadLength = ushort.MaxValue - OMBlueSession.messageHeaderLength - OMBlueSession.messageCrcLength;
        private readonly IBlueSessionCore session;
        private readonly Action<OMBlueChannel> disconnected;
        private readonly Channel<byte[]> received = Channel.CreateUnbounded<byte[]>();
        /// <summary>
        /// Holds 0 while the channel is open and 1 once Close has run. It is set only through
        /// Interlocked.Exchange.
        /// </summary>
        private int isClosed;

        internal OMBlueChannel(IBlueSessionCore session, byte index, string portName, Action<OMBlueChannel> disconnected)
        {
            this.session = session;
            this.disconnected = disconnected;
            Index = index;
            PortName = portName;
            Stream = new ChannelStream(this);
        }

        public string PortName { get; }

        public Stream Stream { get; }

        internal byte Index { get; }

        internal TaskCompletionSource<object?>? ConnectCompletion { get; private set; }

        internal void Init()
        {
            // Each Init creates a fresh completion. RunContinuationsAsynchronously stops the
            // awaiting connect code from running inline inside whoever completes it.
            ConnectCompletion = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        internal void ReceivedData(ReadOnlyMemory<byte> payload)
        {
            // The payload is copied into its own array. Once the writer is completed, TryWrite
            // returns false, so data arriving after Close is dropped.
            this.received.Writer.TryWrite(payload.ToArray());
        }

        /// <summary>
        /// Ends the stream, cancels a connect still waiting for its answer and tells the owner, once.
        /// </summary>
        internal void Close()
        {
            // Only the first caller gets past this check, even when Close is called concurrently,
            // so the disconnected callback runs once.
            if (Interlocked.Exchange(ref this.isClosed, 1) is not 0)
                return;

            this.received.Writer.TryComplete();
            ConnectCompletion?.TrySetCanceled();
            this.disconnected(this);
        }

        private async Task Write(ReadOnlyMemory<byte> data, CancellationToken cancellation)
        {
            // The do-while sends at least one frame, so an empty write goes out as a zero-length
            // Data frame. With N = maxPayloadLength, a write of 2N + 1 bytes is sent as DataPart
            // (N bytes), DataPart (N bytes), then Data (1 byte).
            do
            {
                // This is checked before each piece. A Close during a long write stops the
                // remaining pieces with an IOException, and pieces already sent are not undone.
                if (this.isClosed is not 0)
                    throw new IOException("Channel closed");

                var piece = data[..Math.Min(data.Length, maxPayloadLength)];
                data = data[piece.Length..];
                var opCode = data.IsEmpty ? OPCode.Data : OPCode.DataPart;
                // Each send is awaited before the next piece is built, which keeps the pieces in
                // order.
                await this.session.SendCore(this.session.CreateMessage(opCode, Index, piece.Span), cancellation).ConfigureAwait(false);
            }
            while (!data.IsEmpty);
        }

        private sealed class ChannelStream : Stream
        {
            private readonly OMBlueChannel channel;
            /// <summary>
            /// Holds the rest of the last payload that a read buffer could not hold.
            /// </summary>
            private ReadOnlyMemory<byte> pending;

            public ChannelStream(OMBlueChannel channel) => this.channel = channel;

            public override bool CanRead => true;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => throw new NotSupportedException();
            public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

            /// <summary>
            /// Blocks the calling thread until data arrives or the stream ends.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count)
                => ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

            public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
                => ReadAsync(buffer.AsMemory(offset, count), cancellationToken).AsTask();

            public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
            {
                var reader = this.channel.received.Reader;
                // This loops because TryRead can miss when another read took the item, and because
                // an empty payload leaves pending empty. As a result, 0 is returned only when the
                // queue is completed and drained.
                while (this.pending.IsEmpty)
                {
                    if (!await reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
                        return 0;
                    if (reader.TryRead(out var data))
                        this.pending = data;
                }

                // For example, a 10-byte payload read with a 4-byte buffer returns 4, then 4, then
                // 2.
                int count = Math.Min(buffer.Length, this.pending.Length);
                this.pending[..count].CopyTo(buffer);
                this.pending = this.pending[count..];
                return count;
            }

            public override void Write(byte[] buffer, int offset, int count)
                => this.channel.Write(buffer.AsMemory(offset, count), CancellationToken.None).GetAwaiter().GetResult();

            public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
                => this.channel.Write(buffer.AsMemory(offset, count), cancellationToken);

            public override ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
                => new(this.channel.Write(buffer, cancellationToken));

            /// <summary>
            /// There is nothing to flush, because each write's frames are sent through the session
            /// before its task completes.
            /// </summary>
            public override void Flush()
            {
            }

            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
        }
    }
}
