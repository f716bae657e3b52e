/*
 * Runs a framed, acknowledged link protocol over a pair of streams and multiplexes up to 256 named
 * channels on it. Connect starts a background read loop and a Hello handshake. Incoming bytes are
 * buffered in Receive, split into checksummed packages, checked against 4-bit sequence numbers,
 * and dispatched by ReceiveMessage to the handshake, the info exchange or the channel slots.
 * Outgoing packages are built by CreateMessage and written by SendCore, which stamps the current
 * acknowledge into each write and retransmits reliable packages until an incoming acknowledge
 * cancels their txQueue slot. The cancel source is shared state: when it is cancelled the session
 * is disconnected, and Close cancels it, closes channels, disposes both streams and reports
 * through the closed callback.
 */
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Velteto.WelvaVio.OMBlue.Logging;

namespace Velteto.WelvaVio.OMBlue
{
    public class OMBlueSession : IBlueSessionCore, IDisposable
    {
        /// <summary>
        /// Delay after handling a message before a standalone acknowledge is considered, so that
        /// replies written in the meantime can carry the ack instead; waits longer than twice this
        /// are counted as late.
        /// </summary>
        internal static readonly TimeSpan lazyAckTime = TimeSpan.FromMilliseconds(50);
        /// <summary>
        /// Header layout: byte 0 is the opcode plus the reliable flag, byte 1 the info field
        /// (channel index or version), bytes 2-3 the big-endian total package length, byte 4 the
        /// ack nibble (high) and sequence nibble (low), and byte 5 is initialised to 0xFF.
        /// </summary>
        internal const int messageHeaderLength = 6;
        /// <summary>
        /// Trailing CRC bytes; together with the header this makes 10 bytes, the smallest valid
        /// package.
        /// </summary>
        internal const int messageCrcLength = 4;
        /// <summary>
        /// The top bit of byte 0 marks a reliable package, which carries a sequence number and is
        /// retransmitted until acknowledged; the low seven bits are the opcode.
        /// </summary>
        private const byte messageHasSequence = 0x80;
        /// <summary>
        /// Sent as the info field of Hello; a HelloResp with any other info value fails the
        /// handshake.
        /// </summary>
        private const byte clientProtocolVersion = 1;
        /// <summary>
        /// Counts retransmissions after the first write; an eleventh unacknowledged write closes
        /// the session.
        /// </summary>
        private const int maxRetransmissions = 10;
        private static readonly TimeSpan retransmissionTime = TimeSpan.FromMilliseconds(200);
        private readonly Stream inputStream;
        private readonly Stream outputStream;
        private readonly Action<OMBlueInfo> infoReceived;
        private readonly Action<Exception?> closed;
        private readonly OMHostInfo hostInfo;
        private readonly SequenceTracker sequenceTracker;
        /// <summary>
        /// Set only while Connect waits for HelloResp; ReceiveMessage completes it, or Close fails
        /// or cancels it.
        /// </summary>
        private TaskCompletionSource<object?>? helloRespCompletion;
        /// <summary>
        /// Cancelled means not connected; a fresh source replaces it on each Connect.
        /// </summary>
        private CancellationTokenSource cancel;
        /// <summary>
        /// Is 0 until the first Dispose call switches it to 1.
        /// </summary>
        private int isDisposed;
        private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Reliable packages awaiting acknowledge, indexed by their 4-bit sequence number, so 16
        /// slots cover the whole sequence space; cancelling an entry's token source ends that
        /// package's retransmission loop.
        /// </summary>
        private readonly (Memory<byte>? data, CancellationTokenSource cts)[] txQueue = new (Memory<byte>?, CancellationTokenSource)[16];
        /// <summary>
        /// Open channels, indexed by the channel byte sent in the info field; a null slot is free
        /// for ConnectChannel.
        /// </summary>
        private readonly OMBlueChannel?[] channels = new OMBlueChannel?[byte.MaxValue + 1];
        /// <summary>
        /// Holds bytes that were received but do not yet form a whole package, carried over between
        /// reads.
        /// </summary>
        private byte[] rxData = Array.Empty<byte>();

        public OMBlueSession(Stream inputStream, Stream outputStream, Action<OMBlueInfo> infoReceived, Action<Exception?> closed, OMHostInfo? hostInfo = null, OMBlueStats? stats = null)
        {
            this.inputStream = inputStream;
            this.outputStream = outputStream;
            this.infoReceived = infoReceived;
            this.closed = closed;
            this.hostInfo = hostInfo ?? new OMHostInfo();
            this.sequenceTracker = new SequenceTracker();
            this.cancel = new CancellationTokenSource();
            // Starting out cancelled makes IsConnected false and lets Connect run; a Close before
            // Connect returns at once.
            this.cancel.Cancel();

            Stats = stats ?? new OMBlueStats();
        }

        public bool IsConnected => this.cancel.IsCancellationRequested is false;

        public OMBlueStats Stats { get; }

        public async Task Connect(CancellationToken cancellation)
        {
            if (this.cancel.IsCancellationRequested is false)
                throw new InvalidOperationException("Already running");

            // A live source is swapped in before the read loop starts, so its token and
            // IsConnected reflect the new connection; the old, cancelled source is disposed.
            Interlocked.Exchange(ref this.cancel, new CancellationTokenSource()).Dispose();
            if (cancellation.CanBeCanceled)
                cancellation.Register(() => Close()); // cancel after caller cancellation

            try
            {
                var tcs = new TaskCompletionSource<object?>();
                // Published before the read loop starts, so a HelloResp that arrives quickly finds
                // it.
                Interlocked.Exchange(ref this.helloRespCompletion, tcs);

                // Not awaited: the loop runs until the session token is cancelled.
                InputLoop(this.cancel.Token);
                // As a reliable package, Hello keeps this await open until the peer acknowledges
                // it, the session closes or retries run out.
                await SendCore(CreateMessage(OPCode.Hello, info: clientProtocolVersion), this.cancel.Token).ConfigureAwait(false);

                // Completes on a matching HelloResp; a version mismatch or a Close makes this
                // throw.
                await tcs.Task.ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Handshake failures end the session and are reported through the closed callback;
                // Connect itself then returns normally.
                Close(ex);
            }
            finally
            {
                // After the handshake, any further HelloResp finds no completion source and ends
                // the session through ReceiveMessage's error path.
                Interlocked.Exchange(ref this.helloRespCompletion, null);
            }
        }

        /// <summary>
        /// Claims the lowest free channel slot, asks the peer to connect it to the named port, and
        /// returns once ConnectAck arrives; a ConnectNack frees the slot and makes this throw
        /// IOException.
        /// </summary>
        public async Task<OMBlueChannel> ConnectChannel(string portName, Action<OMBlueChannel> disconnected, CancellationToken cancellation)
        {
            if (String.IsNullOrEmpty(portName))
                throw new ArgumentException("Must not be null or empty.", nameof(portName));

            if (cancellation.CanBeCanceled)
                cancellation.Register(() => Close()); // cancel after caller cancellation

            OMBlueChannel channel;
            lock (this.channels)
            {
                int idx;
                // Linear scan for the first null slot; for example, with slots 0 and 1 taken and
                // slot 2 free, idx is 2.
                for (idx = 0; idx < this.channels.Length; idx++)
                    if (this.channels[idx] is null)
                        break;
                if (idx >= this.channels.Length)
                    throw new InvalidOperationException("No free channel anymore");

                channel = new OMBlueChannel(this, (byte)idx, portName, disconnected);
                // Reserving the slot under the lock keeps concurrent callers from getting the same
                // index.
                this.channels[idx] = channel;
            }
            channel.Init();

            // The info field carries the channel index so the peer's replies can name the slot,
            // and the payload is the UTF-8 port name; this await lasts until the package is
            // acknowledged.
            await SendCore(CreateMessage(OPCode.Connect, channel.Index, Encoding.UTF8.GetBytes(portName)), cancellation).ConfigureAwait(false);

            await channel.ConnectCompletion.Task.ConfigureAwait(false);

            return channel;
        }

        public void Close() => Close(null);

        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected void Dispose(bool disposing)
        {
            // Only the first call does any work; OnDispose runs before Close, so an override still
            // sees the session open.
            if (Interlocked.CompareExchange(ref this.isDisposed, 1, 0) is not 0)
                return;

            OnDispose(disposing);

            if (disposing)
            {
                Close(null);
            }
        }

        protected virtual void OnDispose(bool disposing)
        {
        }

        /// <summary>
        /// Returns at once if the session is already cancelled. Otherwise it cancels, closes every
        /// channel, disposes both streams, ends a pending handshake and raises the closed callback
        /// with the exception, or with null for an orderly close.
        /// </summary>
        private void Close(Exception? exception)
        {
            if (this.cancel.IsCancellationRequested)
                return;

            // Cancelling first stops the read loop, pending sends and lazy-ack delays before the
            // streams are disposed.
            this.cancel.Cancel();

            lock (this.channels)
            {
                foreach (var channel in this.channels)
                    channel?.Close();
            }
            
            this.inputStream.Dispose();
            this.outputStream.Dispose();

            if (exception is null)
                this.helloRespCompletion?.TrySetCanceled();
            else
                this.helloRespCompletion?.TrySetException(exception);

            this.closed(exception);
        }

        /// <summary>
        /// Runs detached. Any exception other than a cancellation closes the session, and the
        /// cancelled session token then ends the loop.
        /// </summary>
        private async void InputLoop(CancellationToken cancellation)
        {
            // Reads at most 4096 bytes at a time; package framing is done in Receive, not here.
            Memory<byte> buffer = new byte[0x1000];
            while (!cancellation.IsCancellationRequested)
            {
                try
                {
                    int receivedLength = await this.inputStream.ReadAsync(buffer, cancellation).ConfigureAwait(false);
                    // Nothing read is the end of the stream: the peer has closed the link.
                    if (receivedLength is 0)
                        throw new EndOfStreamException("The link was closed by the peer.");

                    if (Log.Default.IsTraceEnabled())
                        Log.Default.Trace("BL InputStream read:   {0}", BitConverter.ToString(buffer.Slice(0, receivedLength).ToArray()));

                    // Only the filled part of the buffer is passed on, and Receive copies it, so
                    // the next read can reuse the buffer.
                    Receive(buffer.Slice(0, receivedLength).Span);
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    Close(ex);
                }
            }
        }

        /// <summary>
        /// Appends the new bytes to rxData and consumes every complete package from it, leaving a
        /// partial tail buffered; for example, 25 buffered bytes with a first package length of 13
        /// yield one package and keep 12 bytes for the next pass.
        /// </summary>
        private void Receive(ReadOnlySpan<byte> data)
        {
            if (this.cancel.IsCancellationRequested)
                return;

            this.rxData = this.rxData.Length is 0 ? data.ToArray() : this.rxData.Concat(data.ToArray()).ToArray();
            while (!this.cancel.IsCancellationRequested)
            {
                // Fewer than 10 bytes cannot hold even an empty package, so it waits for more.
                if (this.rxData.Length < messageHeaderLength + messageCrcLength)
                    return; // Not enough data received

                // With a corrupt header the length cannot be trusted and no next package boundary
                // can be found, so all buffered bytes are dropped.
                if (ChecksumHelper.VerifyHeaderChecksum(this.rxData) is not true)
                {
                    Log.Default.Warn("BlueSession: RX discard package. Wrong header checksum.");
                    Stats.IncrementDiscardReceivedPackagesWrongHeaderChecksum();
                    this.rxData = Array.Empty<byte>();
                    return;
                }

                // Bytes 2-3 hold the total package length, including the header and the CRC.
                ushort packageLength = BinaryPrimitives.ReadUInt16BigEndian(this.rxData.AsSpan(2));
                // A length under 10 could not cover its own header and CRC, and taking it would
                // never advance the buffer, so the buffer is dropped.
                if (packageLength < messageHeaderLength + messageCrcLength)
                {
                    Log.Default.Warn("BlueSession: RX discard package. Package length too small: {0}", packageLength);
                    this.rxData = Array.Empty<byte>();
                    return;
                }

                if (this.rxData.Length < packageLength)
                    return; // Not enough data received

                // Splits off exactly one package, reusing the array without a copy when it holds
                // exactly one.
                var ppData = this.rxData.Length == packageLength ? this.rxData : this.rxData.Take(packageLength).ToArray();
                this.rxData = this.rxData.Length == packageLength ? Array.Empty<byte>() : this.rxData.Skip(packageLength).ToArray();

                // A bad CRC drops only this package; its sequence and acknowledge are ignored.
                if (ChecksumHelper.VerifyMessageChecksum(ppData) is not true)
                {
                    Log.Default.Warn("BlueSession: RX discard package. Wrong CRC checksum.");
                    Stats.IncrementDiscardReceivedPackagesWrongPackageChecksum();
                    return;
                }

                bool isReliable = (ppData[0] & messageHasSequence) is messageHasSequence;
                var opCode = (OPCode)(ppData[0] & ~messageHasSequence);

                // In byte 4 the high nibble is the peer's acknowledge and the low nibble is its
                // sequence number.
                byte receivedAck = (byte)(ppData[4] >> 4 & 0xF);
                byte receivedSeq = (byte)(ppData[4] & 0xF);
                (byte expectedSeq, byte lastAck) = this.sequenceTracker.Receive(isReliable, receivedSeq, receivedAck);

                // Releases every txQueue slot from the one after the previously received ack up to
                // and including the new ack; for example, lastAck 3 and receivedAck 5 free slots 4
                // and 5, and equal values free none. Cancelling a slot's token ends its SendCore
                // retransmission loop.
                byte txNextAcked = SequenceTracker.Increment(lastAck);
                byte txNextAck = SequenceTracker.Increment(receivedAck);
                lock (this.txQueue)
                {
                    for (byte i = txNextAcked; i != txNextAck; i = SequenceTracker.Increment(i))
                    {
                        this.txQueue[i].cts.Cancel();
                        this.txQueue[i] = (null, null!);
                    }
                }

                // The acks were applied above even for an out-of-order package, and only its
                // content is discarded; duplicates of earlier packages also land here because
                // expectedSeq has moved on.
                if (isReliable && receivedSeq != expectedSeq)
                {
                    Log.Default.Warn("BlueSession: RX discard package. Wrong seq no. Expected: {0}, Actual: {1}", expectedSeq, receivedSeq);
                    Stats.IncrementDiscardReceivedPackagesWrongSequence();
                    return;
                }

                Stats.IncrementTotalPackagesReceived();
                Stats.AddTotalBytesReceived(ppData.Length);

                // The payload is everything between the 6-byte header and the 4-byte CRC, and None
                // packages are only used for their ack. ReceiveMessage is not awaited, so the loop
                // goes on with the next buffered package while handlers wait on sends.
                if (opCode is not OPCode.None)
                    ReceiveMessage(opCode, ppData[1], ppData.AsMemory(OMBlueSession.messageHeaderLength..^OMBlueSession.messageCrcLength));
            }
        }

        /// <summary>
        /// Handles one dispatched package, then waits lazyAckTime and sends a NoAction package if
        /// nothing sent in the meantime carried the latest acknowledge; every failure except a
        /// cancellation closes the session.
        /// </summary>
        private async void ReceiveMessage(OPCode opCode, byte infoField, ReadOnlyMemory<byte> payload)
{
    try
    {
        if (opCode is OPCode.HelloResp)
        {
            var tcs = this.helloRespCompletion;
            if (tcs is null)
                throw new InvalidOperationException("helloRespCompletion is null");

            // Only the exact client protocol version is accepted.
            if (infoField is not clientProtocolVersion)
            {
                tcs.TrySetException(new InvalidOperationException("Client protocol version not supported. Server: " + infoField));
                return;
            }

            tcs.TrySetResult(null);
            // After a successful handshake the peer's info is requested; the answer arrives as
            // GetInfoResp.
            await SendCore(CreateGetInfoMessage()).ConfigureAwait(false);
        }
        else if (opCode is OPCode.GetInfo)
        {
            // The peer asks for our info, and the payload is its list of index bytes.
            byte[] resp = this.CreateGetInfoRespMessage(payload.Span);
            await SendCore(resp).ConfigureAwait(false);
        }
        else if (opCode is OPCode.GetInfoResp)
        {
            this.ReceiveGetInfoResp(payload.Span);
        }
        else if (opCode is OPCode.InfoChange)
        {
            // An info change notice triggers a new full info request.
            await SendCore(CreateGetInfoMessage()).ConfigureAwait(false);
        }
        else if (opCode is OPCode.ConnectAck)
        {
            OMBlueChannel? chan;
            lock(channels){
                chan = this.channels[infoField];
            }
            // The slot stays occupied because the channel is now open; a reply for an empty slot
            // is ignored.
            chan?.ConnectCompletion!.TrySetResult(null);
        }
        else if (opCode is OPCode.ConnectNack)
        {
            OMBlueChannel? chan;
            lock(channels){
                chan = this.channels[infoField];
                // On a refusal the slot is freed before the waiting ConnectChannel is failed.
                this.channels[infoField] = null;
            }
            chan?.ConnectCompletion!.TrySetException(new IOException("Connect NACK"));
        }
        else if (opCode is OPCode.Disconnect)
        {
            // The peer's disconnect is acknowledged first; then the slot is freed and the channel
            // closed.
            await SendCore(CreateMessage(OPCode.DisconnectAck, info: infoField)).ConfigureAwait(false);
            OMBlueChannel? chan;
            lock(channels){
                chan = this.channels[infoField];
                this.channels[infoField] = null;
            }
            chan?.Close();
        }
        else if (opCode is OPCode.DisconnectAck or OPCode.Eof)
        {
            OMBlueChannel? chan;
            lock(channels){
                chan = this.channels[infoField];
                this.channels[infoField] = null;
            }
            chan?.Close();
        }
        else if (opCode is OPCode.Data or OPCode.DataPart)
        {
            OMBlueChannel? chan;
            lock(channels){
                chan = this.channels[infoField];
            }
            chan?.ReceivedData(payload);
        }
        else
        {
            // An unknown opcode closes the whole session through the catch below.
            throw new NotSupportedException(opCode.ToString());
        }

        // The wall-clock time only detects a delay that overran twice its target, for example 50
        // ms requested but more than 100 ms elapsed.
        var startTime = DateTime.Now;
        await Task.Delay(OMBlueSession.lazyAckTime, this.cancel.Token).ConfigureAwait(false);
        var duration = DateTime.Now - startTime;
        if (duration > OMBlueSession.lazyAckTime * 2)
        {
            Log.Default.Warn("Late Ack reaction: {0} ms", duration.TotalMilliseconds);
            Stats.IncrementLateAcknowledgeReaction();
        }

        // True when the last acknowledge put on the wire is older than the latest in-order
        // received sequence, meaning no send during the delay carried it.
        if (this.sequenceTracker.ShouldSendAck())
        {
            await SendCore(CreateMessage(OPCode.NoAction)).ConfigureAwait(false);
        }
    }
    catch (OperationCanceledException)
    {
    }
    catch (Exception ex)
    {
        Close(ex);
    }
}


        /// <summary>
        /// Parses the payload as a run of entries: one index byte, one length byte, then that many
        /// UTF-8 bytes. Parsing stops at a truncated entry and keeps what was read so far. The
        /// callback is raised in every case, with empty strings for missing fields.
        /// </summary>
        private void ReceiveGetInfoResp(ReadOnlySpan<byte> payload)
        {
            string model = "";
            string serialNumber = "";
            string friendlyName = "";
            string firmwareVersion = "";
            string mode = "";
            string minClientVersion = "";
            var supportedPorts = new List<string>();

            for (int i = 0; i < payload.Length;)
            {
                if (payload.Length - i < 2)
                {
                    Log.Default.Warn("BlueSession: GetInfoResp entry header truncated.");
                    break;
                }

                var infoIdx = (InfoIndex)payload[i++];
                byte infoIdxLen = payload[i++];
                // For example, a length of 5 with only 3 bytes left stops parsing here.
                if (infoIdxLen > payload.Length - i)
                {
                    Log.Default.Warn("BlueSession: GetInfoResp entry length {0} exceeds remaining payload {1}.", infoIdxLen, payload.Length - i);
                    break;
                }

                string value = Encoding.UTF8.GetString(payload.Slice(i, (i + infoIdxLen) - i));

                if (infoIdx is InfoIndex.Model)
                    model = value;
                else if (infoIdx is InfoIndex.SerialNumber)
                    serialNumber = value;
                else if (infoIdx is InfoIndex.FriendlyName)
                    friendlyName = value;
                else if (infoIdx is InfoIndex.FWVersion)
                    firmwareVersion = value;
                else if (infoIdx is InfoIndex.Mode)
                    mode = value;
                else if (infoIdx is InfoIndex.MinClientVersion)
                    minClientVersion = value;
                else if ((byte)InfoIndex.ISB1 <= (byte)infoIdx && (byte)infoIdx <= (byte)InfoIndex.ISB64)
                    supportedPorts.Add(value);

                i += infoIdxLen;
            }

            this.infoReceived(new(model, serialNumber, friendlyName, firmwareVersion, mode, minClientVersion, supportedPorts));
        }

        ValueTask IBlueSessionCore.SendCore(Memory<byte> message, CancellationToken cancellation)
        {
            return SendCore(message, cancellation);
        }

        /// <summary>
        /// Unreliable packages are written once. Reliable ones are registered in txQueue under
        /// their sequence number and rewritten every 200 ms until the peer's acknowledge cancels
        /// their token, so awaiting this lasts until then, until the session closes or until
        /// retries run out. Running out of retries or finding the slot taken closes the session.
        /// </summary>
        private async ValueTask SendCore(Memory<byte> message, CancellationToken cancellation = default)
        {
            try
            {
                // Linked so that a session close, the caller's token or an incoming acknowledge
                // can each end the loop.
                using var cts = CancellationTokenSource.CreateLinkedTokenSource(this.cancel.Token, cancellation);

                bool isReliable = (message.Span[0] & messageHasSequence) is messageHasSequence;
                if (isReliable)
                {
                    byte seq = (byte)(message.Span[4] & 0xF);
                    lock (this.txQueue)
                    {
                        // An occupied slot means the 4-bit sequence has wrapped onto a package
                        // that is still unacknowledged.
                        if (this.txQueue[seq].data.HasValue)
                            throw new InvalidOperationException("txQueue full");
                        this.txQueue[seq] = (message, cts);
                    }
                }

                var token = cts.Token;
                int retryCount = 0;
                while (!token.IsCancellationRequested)
                {
                    // Writes are serialised so that stamping the ack and writing the package stay
                    // paired across concurrent senders.
                    await this.writeLock.WaitAsync(token).ConfigureAwait(false);
                    try
                    {
                        // The acknowledge is refreshed on every attempt, so a retransmission
                        // carries the newest receive state, and the checksum is recomputed with
                        // it.
                        ApplyAck(message.Span, this.sequenceTracker.GetAndSendTXAck());

                        if (Log.Default.IsTraceEnabled())
                            Log.Default.Trace("BL OutputStream write: {0}", BitConverter.ToString(message.ToArray()));

                        if (retryCount > 0)
                        {
                            Log.Default.Warn("BL Re-send package. Retry cound: " + retryCount);
                            Stats.IncrementRESendPackages();
                        }

                        await outputStream.WriteAsync(message, token).ConfigureAwait(false);
                    }
                    finally
                    {
                        this.writeLock.Release();
                    }
                    Stats.IncrementTotalPackagesSend();
                    Stats.AddTotalBytesSend(message.Length);

                    // Unreliable packages are not tracked and get no retries.
                    if (isReliable is false)
                        break;

                    retryCount++;
                    // retryCount reaches 11 after the eleventh write, so one send plus ten
                    // retransmissions are allowed.
                    if (retryCount > maxRetransmissions)
                        throw new InvalidOperationException("maxRetransmissions reached");

                    // An acknowledge cancels the token and makes this delay throw; that
                    // cancellation is swallowed below as a normal end.
                    await Task.Delay(retransmissionTime, token).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                Close(ex);
            }
        }

        /// <summary>
        /// Asks the peer for its model, serial number, friendly name, firmware version, mode,
        /// minimum client version, one further index byte and 16 consecutive port indices starting
        /// at ISB1.
        /// </summary>
        private byte[] CreateGetInfoMessage()
        {
            Span<byte> indexList = stackalloc byte[23];
            indexList[0] = (byte)InfoIndex.Model;
            indexList[1] = (byte)InfoIndex.SerialNumber;
            indexList[2] = (byte)InfoIndex.FriendlyName;
            indexList[3] = (byte)InfoIndex.FWVersion;
            indexList[4] = (byte)InfoIndex.Mode;
            indexList[5] = (byte)InfoIndex.MinClientVersion;
            indexList[6] = 6;
            for (int i = 0; i < 16; i++)
                indexList[7 + i] = (byte)((byte)InfoIndex.ISB1 + i);

            return CreateMessage(OPCode.GetInfo, payload: indexList);
        }

        private byte[] CreateGetInfoRespMessage(ReadOnlySpan<byte> indexList)
        {
            // Only model, serial number and firmware version come from the host info; every other
            // requested index is answered with an empty value.
            string GetInfo(InfoIndex index) => index switch
            {
                InfoIndex.Model => hostInfo.Model,
                InfoIndex.SerialNumber => hostInfo.SerialNumber,
                InfoIndex.FWVersion => hostInfo.SoftwareVersion,
                _ => "",
            };

            var data = new List<byte>();
            // Each requested index is echoed with a one-byte length and a UTF-8 value, in request
            // order, which is the format ReceiveGetInfoResp reads.
            foreach (byte infoIdx in indexList)
            {
                byte[] value = Encoding.UTF8.GetBytes(GetInfo((InfoIndex)infoIdx));
                data.Add(infoIdx);
                data.Add((byte)value.Length);
                data.AddRange(value);
            }

            return CreateMessage(OPCode.GetInfoResp, payload: data.ToArray());
        }

        byte[] IBlueSessionCore.CreateMessage(OPCode opCode, byte info, ReadOnlySpan<byte> payload)
        {
            return CreateMessage(opCode, info, payload);
        }

        /// <summary>
        /// Builds a package with placeholder ack and CRC bytes, which SendCore fills in at write
        /// time. Every opcode except None is sent reliable and takes the next sequence number.
        /// </summary>
        private byte[] CreateMessage(OPCode opCode, byte info = 0, ReadOnlySpan<byte> payload = default)
        {
            bool isReliable = opCode is not OPCode.None;
            byte opCodeFlag = isReliable ? (byte)((byte)opCode | messageHasSequence) : (byte)opCode;
            byte infoField = info;

            // For example, a 3-byte payload gives 6 + 3 + 4 = 13, written as 00 0D.
            int packageLength = messageHeaderLength + payload.Length + messageCrcLength;
            Span<byte> lenBytes = stackalloc byte[2];
            BinaryPrimitives.WriteUInt16BigEndian(lenBytes, (ushort)packageLength);

            // A reliable package takes txSeq + 1, wrapping from 15 to 0; an unreliable one uses 0.
            byte seq = (byte)(this.sequenceTracker.GetNextTXSeq(isReliable) & 0xF);
            byte seqAck = 0xFF;
            return new byte[] { opCodeFlag, infoField, lenBytes[0], lenBytes[1], seq, seqAck }
                .Concat(payload.ToArray())
                .Concat(new byte[] { 0, 0, 0, 0 }) // CRC
                .ToArray();
        }

        /// <summary>
        /// Puts the acknowledge nibble into the high half of byte 4, keeps the sequence nibble,
        /// then recomputes the checksum; for example, byte 0x03 with ack 5 becomes 0xF3 and then
        /// 0x53.
        /// </summary>
        private static void ApplyAck(Span<byte> message, byte ack)
        {
            message[4] |= 0xF0; // Piggybacked ACK unused, set "Not-Acknowledge" nibble.
            message[4] &= (byte)((ack & 0xF) << 4 | 0xF); // Set AckNo, do not change SeqNo
            ChecksumHelper.ApplyChecksum(message);
        }

        /// <summary>
        /// Keeps the four 4-bit counters that the receive and send paths share, under one lock.
        /// </summary>
        private sealed class SequenceTracker
        {
            private readonly object thisLock = new();
            /// <summary>
            /// The last sequence number given to a reliable outgoing package; it starts at 0, so
            /// the first one sent is 1.
            /// </summary>
            private byte txSeq;
            /// <summary>
            /// The acknowledge value last written into an outgoing package.
            /// </summary>
            private byte txAck;
            /// <summary>
            /// The last in-order reliable sequence received; the next expected one is this value
            /// plus one.
            /// </summary>
            private byte rxSeq;
            /// <summary>
            /// The last acknowledge received from the peer.
            /// </summary>
            private byte rxAck;

            /// <summary>
            /// Does book-keeping about the local receive sequence and remote send sequence and acknowledge.
            /// </summary>
            /// <param name="isReliable">indicates if the package is acknowledged it</param>
            /// <param name="seq">the remote sequence number</param>
            /// <param name="ack">the remote acknowledge number</param>
            /// <returns>(expectedSeq, lastAck)</returns>
            public (byte expectedSeq, byte lastAck) Receive(bool isReliable, byte seq, byte ack)
            {
                lock (thisLock)
                {
                    var expectedSeq = isReliable ? Increment(this.rxSeq) : (byte)0; // No Sequence tracking for unreliably packages
                    var lastAck = this.rxAck;

                    // Only the expected next number advances the receive state, and duplicates or
                    // gaps leave it unchanged; for example, with rxSeq 4 the code expects 5, and a
                    // received 7 keeps rxSeq at 4.
                    if (isReliable && seq == expectedSeq)
                        this.rxSeq = seq;

                    // The peer's ack is taken from every package, reliable or not, in order or
                    // not.
                    this.rxAck = ack;

                    return (expectedSeq, lastAck);
                }
            }

            public bool ShouldSendAck()
            {
                lock (thisLock)
                {
                    return this.txAck != this.rxSeq;
                }
            }

            public byte GetNextTXSeq(bool isReliable)
            {
                if (isReliable is false)
                {
                    return 0; // Not change sequence, just send 0
                }
                else
                {
                    lock (thisLock)
                    {
                        return this.txSeq = Increment(this.txSeq);
                    }
                }
            }

            /// <summary>
            /// Records that the current receive position is being acknowledged; SendCore calls this
            /// just before each write.
            /// </summary>
            public byte GetAndSendTXAck()
            {
                lock (thisLock)
                {
                    return this.txAck = this.rxSeq;
                }
            }

            /// <summary>
            /// Sequence numbers stay in 0..15; for example, 14 gives 15, and 15 wraps to 0.
            /// </summary>
            public static byte Increment(byte sequence) => sequence < 0xF ? (byte)(sequence + 1) : (byte)0;
        }
    }
}
