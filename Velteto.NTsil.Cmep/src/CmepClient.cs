/*
 * Implements a client for a framed binary request/reply protocol carried over a TransportClient
 * stream. Connect claims the instance, opens the transport and starts a background read loop and
 * write loop that share one cancellation token. It then sends a HelloInit frame, and the reply
 * supplies the engine handle that later Exec commands use. Callers put requests on writeQueue; the
 * write loop serializes them and moves those that expect a reply to replyQueue, where the read
 * loop pairs incoming Exec and HelloInit replies in FIFO order. Data frames go to per-descriptor
 * queues for ReadData, and push notifications are formatted into strings and passed to the
 * responseReceived callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Velteto.NTsil.Cmep.Engine;
using Velteto.NTsil.Cmep.Foundation;
using Velteto.NTsil.Cmep.Logging;
using Velteto.NTsil.Core;

namespace Velteto.NTsil.Cmep
{
    public class CmepClient : ClientBase
    {
        /// <summary>
        /// Every frame in either direction starts with this value, and the read loop stops on any
        /// reply that doesn't.
        /// </summary>
        const uint cmepMagicNumber = 0xAABBCCDB;

        /// <summary>
        /// Expected parameter types, in wire order, for each non-Data opcode the read loop accepts.
        /// The reply's parameter count must equal the array length, and each entry tells ReadParam
        /// how to decode the next value; an opcode missing here ends the read loop with
        /// InvalidOperationException.
        /// </summary>
        private static readonly IReadOnlyDictionary<CmepOPCode, Type[]> receivedTypes = new Dictionary<CmepOPCode, Type[]>
        {
            [CmepOPCode.Exec] = new[] { typeof(string), typeof(string) },
            [CmepOPCode.PushLogEntry] = new[] { typeof(int), typeof(int), typeof(string), typeof(long) },
            [CmepOPCode.HelloInit] = new[] { typeof(int) },
            [CmepOPCode.PushIONameChangeInfo] = new[] { typeof(int), typeof(int), typeof(int), typeof(int), typeof(string) },
            [CmepOPCode.PushDownloadProgressInfo] = new[] { typeof(int), typeof(string), typeof(int) },
            [CmepOPCode.PushTextService] = new[] { typeof(string) },
            [CmepOPCode.PushCableEvent] = new[] { typeof(string) },
            [CmepOPCode.PushStatusEvent] = new[] { typeof(int), typeof(int), typeof(int), typeof(int) },
            [CmepOPCode.PushPtpSnifferEvent] = new[] { typeof(string) },
            [CmepOPCode.PushEdsiEvent] = new[] { typeof(int), typeof(int) },
            [CmepOPCode.PushSVSnifferEvent] = new[] { typeof(string) },
            [CmepOPCode.PushGooseSnifferEvent] = new[] { typeof(string) },
            [CmepOPCode.PushGooseStatusEvent] = new[] { typeof(string) },
            [CmepOPCode.PushJsonEvent] = new[] { typeof(string) },
        };

        /// <summary>
        /// Request header: magic, total length, opcode, then either the file descriptor (Data) or
        /// the parameter count, four fields of four bytes each.
        /// </summary>
        const int requestHeaderSize = 16;
        /// <summary>
        /// Data replies carry an extra index field after the descriptor, so the payload is
        /// messageLength minus 20; e.g. messageLength 1044 yields a 1024-byte payload.
        /// </summary>
        const int replyHeaderSize = 20;
        readonly Action<CmepResponse> responseReceived;
        /// <summary>
        /// One queue per file descriptor, filled by the read loop and drained by ReadData;
        /// whichever side comes first creates it, so data that arrives early waits for a reader.
        /// </summary>
        readonly ConcurrentDictionary<int, AsyncQueue<byte[]>> readDataTasks;
        /// <summary>
        /// Non-null while a connection is claimed; Connect compare-exchanges it to refuse a second
        /// open.
        /// </summary>
        TransportClient client;
        /// <summary>
        /// Both are replaced on each Connect and nulled on close: writeQueue holds requests not yet
        /// sent, and replyQueue holds sent requests awaiting a reply, in send order.
        /// </summary>
        AsyncQueue<CmepRequest> writeQueue, replyQueue;
        CmepReaderWriter cmepIO;
        /// <summary>
        /// Token source for the current connection's loops; the public methods check it so they
        /// fail fast after close.
        /// </summary>
        CancellationTokenSource cancel;
        /// <summary>
        /// Result of the HelloInit reply, passed as the first Exec parameter.
        /// </summary>
        int engineHandle;
        /// <summary>
        /// Cause that closed the connection, kept so Connect can rethrow it instead of a bare
        /// cancellation.
        /// </summary>
        Exception error;

        public CmepClient(Action<CmepResponse> responseReceived, Action<Exception> closed = null)
            : base(closed)
        {
            this.responseReceived = responseReceived ?? throw new ArgumentNullException(nameof(responseReceived));
            this.readDataTasks = new ConcurrentDictionary<int, AsyncQueue<byte[]>>();
            // Starts already cancelled, so Execute, WriteData and ReadData throw
            // OperationCanceledException until Connect installs a live source.
            this.cancel = new CancellationTokenSource();
            this.cancel.Cancel();
        }

        /// <summary>
        /// Builds a TCP transport and supplies a MAC lookup that the other overload runs only after
        /// the transport connects, because the lookup needs the local endpoint to choose the
        /// interface.
        /// </summary>
        public Task Connect(
            IPAddress ipAddress,
            int port,
            SslClientOptions sslOptions = null,
            string hostName = null,
            string userName = null,
            IReadOnlyList<PhysicalAddress> macAddresses = null,
            CancellationToken cancellation = default)
        {
            if (ipAddress == null)
            {
                throw new ArgumentNullException(nameof(ipAddress));
            }
            var transport = new TcpTransportClient(ipAddress, port, sslOptions);
            Log.Default.Trace("CMEP connect to {0}:{1}", ipAddress, port);
            return Connect(
                transport,
                hostName,
                userName,
                () =>
                {
                    if (macAddresses != null)
                    {
                        return macAddresses;
                    }
                    var localIP = transport.LocalEndPoint?.Address;
                    if (localIP == null)
                    {
                        throw new InvalidOperationException("Local IP is required");
                    }
                    // Finds the interface that owns the local address of this connection, so its
                    // MAC is listed first.
                    var nic = NetworkInterface.GetAllNetworkInterfaces()
                        .FirstOrDefault(x =>
                            x.GetIPProperties().UnicastAddresses
                                .Any(y => Equals(localIP, y.Address)));
                    // The matching interface comes first, followed by all others; with no match,
                    // the system order is kept.
                    var interfaces = nic != null
                        ? new[] { nic }.Concat(NetworkInterface.GetAllNetworkInterfaces().Except(new[] { nic }))
                        : NetworkInterface.GetAllNetworkInterfaces();
                    // Drops interfaces with no physical address and any whose address is not 6
                    // bytes long.
                    return interfaces
                        .Select(x => x.GetPhysicalAddress())
                        .Where(x => !x.Equals(PhysicalAddress.None) && x.GetAddressBytes().Length == 6)
                        .ToArray();
                }, cancellation);
        }

        public async Task Connect(
            TransportClient transport, 
            string hostName = null, 
            string userName = null,
            Func<IReadOnlyList<PhysicalAddress>> getMacAddresses = null,
            CancellationToken cancellation = default)
        {
            if (transport == null)
            {
                throw new ArgumentNullException(nameof(transport));
            }
            // Claims this instance atomically: a concurrent or repeated Connect sees a non-null
            // client and throws before the try block, so the existing connection is not closed.
            if (Interlocked.CompareExchange(ref client, transport, null) != null)
            {
                throw new InvalidOperationException("Client is already open");
            }
            // Clears the previous connection's cause, so a stale error is not rethrown below.
            Interlocked.Exchange(ref error, null);
            try
            {
                NotifyConnectStarted();
                await transport.Connect(cancellation).ConfigureAwait(false);
                var io = new CmepReaderWriter(transport.GetStream());
                // cmepIO is set only here and cleared on close, so a non-null value means another
                // connection is still in place.
                if (Interlocked.CompareExchange(ref cmepIO, io, null) != null)
                {
                    throw new InvalidOperationException("Another connect was called (race-condition)");
                }
                var writeQueue = new AsyncQueue<CmepRequest>();
                var replyQueue = new AsyncQueue<CmepRequest>();
                Interlocked.Exchange(ref this.writeQueue, writeQueue);
                Interlocked.Exchange(ref this.replyQueue, replyQueue);

                // A fresh token source replaces the pre-cancelled one; both loops and later public
                // calls observe it.
                var cancellationSource = new CancellationTokenSource();
                Interlocked.Exchange(ref this.cancel, cancellationSource);
                var token = cancellationSource.Token;
                // The read loop must be running before the hello goes out so its reply can be
                // received; if it fails, it closes the client.
                RunReadLoop(io, replyQueue, token);
                // The read loop may already have failed and closed the client, which cancels the
                // token; this stops before the writer starts.
                token.ThrowIfCancellationRequested();
                RunWriteLoop(io, writeQueue, replyQueue, token);
                hostName ??= Environment.MachineName;
                userName ??= Environment.UserName;
                token.ThrowIfCancellationRequested();
                // Each MAC becomes dash-separated hex and the list is comma-joined; e.g. two
                // adapters give "00-11-22-33-44-55,66-77-88-99-AA-BB".
                var macAddresses = getMacAddresses?.Invoke() ?? Array.Empty<PhysicalAddress>();
                var macs = string.Join(",", macAddresses.Select(x => BitConverter.ToString(x.GetAddressBytes())));
                token.ThrowIfCancellationRequested();
                Log.Default.Trace("CMEP send hello with host:{0}, user:{1}, mac:{2}", hostName, userName, macs);
                // Parameters go out in the order MAC list, user, host. The reply's descriptor
                // field is the result code, and its single int parameter is the engine handle.
                var (handle, parameters) = await RequestReply(cancellation, CmepOPCode.HelloInit, macs, userName, hostName).ConfigureAwait(false);
                // A nonzero result code fails the connect, and the generic catch then closes the
                // client.
                if (handle != 0)
                {
                    throw new IOException("Init response error code: " + handle);
                }
                engineHandle = (int)parameters[0];
            }
            catch (OperationCanceledException ex)
            {
                // A cancellation caused by the read loop closing carries no cause of its own; the
                // stored error is the real failure.
                if (error != null)
                {
                    throw error;
                }
                // Otherwise the caller's token or a close cancelled the handshake; closing resets
                // the fields so Connect can be called again.
                Close(ex);
                throw;
            }
            catch (Exception ex)
            {
                Close(ex);
                throw;
            }
            // Reached only after the hello has succeeded.
            NotifyConnectFinished();
        }

        /// <summary>
        /// Sends an Exec frame with the engine handle and the command, then waits for the matching
        /// reply. The reply's descriptor field becomes the response code, and its second string
        /// becomes the text.
        /// </summary>
        public async Task<CmepResponse> Execute(string command, CancellationToken cancellation = default)
        {
            cancel.Token.ThrowIfCancellationRequested();
            // Five parameters go out: handle, 0, 1, the command and a null. The read loop accepts
            // only a two-string reply for Exec, so text[1] exists.
            var (code, text) = await RequestReply(cancellation, CmepOPCode.Exec, engineHandle, 0, 1, command, null).ConfigureAwait(false);
            return new CmepResponse(code, (string)text[1]);
        }

        /// <summary>
        /// Queues a Data frame and returns at once, before the frame is written; the request's own
        /// completion is not returned to the caller.
        /// </summary>
        public Task WriteData(int fileDescriptor, byte[] data, int offset, int count, CancellationToken cancellation = default)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data));
            }
            cancel.Token.ThrowIfCancellationRequested();
            // The whole array is sent without copying; otherwise the slice is copied, e.g. offset
            // 10 and count 5 take bytes 10 to 14.
            var chunk = offset == 0 && count == data.Length
                ? data
                : data.Skip(offset).Take(count).ToArray();

            var request = new CmepRequest(cancellation, fileDescriptor, chunk);
            // The field is read once, so a concurrent close that nulls it can't null it between
            // the check and Enqueue.
            var queue = writeQueue;
            if (queue == null)
            {
                throw new OperationCanceledException("Already closed");
            }
            queue.Enqueue(request);
            
            return Task.CompletedTask;
        }

        /// <summary>
        /// Awaits the next Data payload for this descriptor; payloads come back whole, one per
        /// frame, in arrival order.
        /// </summary>
        public Task<byte[]> ReadData(int fileDescriptor, CancellationToken cancellation = default)
        {
            cancel.Token.ThrowIfCancellationRequested();
            return readDataTasks.GetOrAdd(fileDescriptor, x => new AsyncQueue<byte[]>()).Dequeue(cancellation);
        }

        public Stream CreateStream(int fileDescriptor)
        {
            // The stream is bound to this descriptor and gets ReadData and WriteData as its I/O
            // delegates.
            return new CmepStream(fileDescriptor, ReadData, WriteData);
        }

        /// <summary>
        /// Records the cause first so Connect's cancellation handler can find it, then cancels the
        /// token so both loops stop before the stream and transport are disposed under them.
        /// </summary>
        private protected override void OnClosing(Exception exception)
        {
            Interlocked.Exchange(ref error, exception);
            cancel.Cancel();
            // Swapping the queues to null makes later WriteData and RequestReply calls throw
            // OperationCanceledException with "Already closed".
            var writeQueue = Interlocked.Exchange(ref this.writeQueue, null);
            var replyQueue = Interlocked.Exchange(ref this.replyQueue, null);
            Interlocked.Exchange(ref cmepIO, null)?.Dispose();
            Interlocked.Exchange(ref client, null)?.Dispose();
            // Descriptor queues are dropped, so a reconnect starts with empty ones.
            readDataTasks.Clear();
            if (writeQueue != null)
            {
                // Unsent requests and those still waiting for replies are cancelled, so callers
                // awaiting them resume with cancellation.
                foreach (var request in writeQueue.ToArray())
                {
                    request.Completion.TrySetCanceled();
                }
            }
            if (replyQueue != null)
            {
                foreach (var request in replyQueue.ToArray())
                {
                    request.Completion.TrySetCanceled();
                }
            }
        }

        /// <summary>
        /// Reads frames until cancelled or an error occurs. Each frame is magic, length and opcode,
        /// then either a Data body or a descriptor, a parameter count and typed parameters. Every
        /// exit closes the client, with a null cause for cancellation or disposal.
        /// </summary>
        private async void RunReadLoop(CmepReaderWriter io, AsyncQueue<CmepRequest> rq, CancellationToken cancellation)
        {
            Exception exception = null;
            try
            {
                while (!cancellation.IsCancellationRequested)
                {
                    var magic = await io.ReadUInt32(cancellation).ConfigureAwait(false);
                    if (magic != cmepMagicNumber)
                    {
                        throw new IOException("Wrong magic number in CMEP reply.");
                    }
                    // For non-Data frames this length goes unused; parameter sizes come from their
                    // types.
                    var messageLength = await io.ReadInt32(cancellation).ConfigureAwait(false);
                    var opCode = (CmepOPCode)await io.ReadInt32(cancellation).ConfigureAwait(false);
                    // The frame size can't be known for an undefined opcode, so the loop stops
                    // instead of reading further.
                    if (!Enum.IsDefined(typeof(CmepOPCode), opCode))
                    {
                        throw new IOException("Unsupported OPCode: " + opCode);
                    }
                    if (opCode == CmepOPCode.Data)
                    {
                        var fileDescriptor = await io.ReadInt32(cancellation).ConfigureAwait(false);
                        var index = await io.ReadInt32(cancellation).ConfigureAwait(false);
                        // The check runs after both extra header fields are read; a length below
                        // 20 would give a negative payload size.
                        if (messageLength < replyHeaderSize)
                        {
                            throw new IOException("Invalid message length in CMEP reply: " + messageLength);
                        }
                        var data = await ReadPayload(io, messageLength - replyHeaderSize, cancellation).ConfigureAwait(false);
                        // Enqueued even if nobody is reading yet; the queue is created here when
                        // needed.
                        readDataTasks.GetOrAdd(fileDescriptor, x => new AsyncQueue<byte[]>()).Enqueue(data);
                        continue;
                    }
                    var fd = await io.ReadInt32(cancellation).ConfigureAwait(false);
                    var parametersLength = await io.ReadInt32(cancellation).ConfigureAwait(false);
                    if (!receivedTypes.TryGetValue(opCode, out var types))
                    {
                        throw new InvalidOperationException("OPCode parameters are not supported: " + opCode);
                    }
                    if (parametersLength != types.Length)
                    {
                        throw new IOException("Invalid numbers of parameters in CMEP reply: " + parametersLength);
                    }
                    var parameters = new List<object>(parametersLength);
                    foreach (var type in types)
                    {
                        var parameter = await io.ReadParam(type, cancellation).ConfigureAwait(false);
                        parameters.Add(parameter);
                    }
                    // Only these two opcodes answer requests. Each is paired with the oldest sent
                    // request, which relies on replies arriving in send order, and a mismatched
                    // opcode ends the loop.
                    if (opCode == CmepOPCode.Exec || opCode == CmepOPCode.HelloInit)
                    {
                        var request = await rq.Dequeue(cancellation).ConfigureAwait(false);
                        if (request.OPCode != opCode)
                        {
                            throw new IOException($"Reply OPCode does not match. Expected: {request.OPCode}, Actual: {opCode}");
                        }
                        // TrySetResult leaves a request that its token already cancelled
                        // unchanged; the reply is consumed either way, so later pairings stay
                        // aligned.
                        request.Completion.TrySetResult((fd, parameters));
                    }
                    else if (opCode != CmepOPCode.PushLogEntry)
                    {
                        // Log entries are parsed and discarded. Every other push opcode becomes a
                        // tagged string: "[n]", comma-separated fields and a trailing semicolon.
                        var cmepResponse = "";

                        if (opCode == CmepOPCode.PushIONameChangeInfo)
                        {
                            cmepResponse = string.Format("[0]{0},{1},{2},{3},{4};", parameters[0], parameters[1], parameters[2], parameters[3], parameters[4]);
                        }
                        else if (opCode == CmepOPCode.PushDownloadProgressInfo)
                        {
                            // Fields are reordered to 0, 2, 1: a push of (5, "a.bin", 40) becomes
                            // "[1]5,40,a.bin;".
                            cmepResponse = string.Format("[1]{0},{1},{2};", parameters[0], parameters[2], parameters[1]);
                        }
                        else if (opCode == CmepOPCode.PushTextService)
                        {
                            cmepResponse = string.Format("[2]{0};", parameters[0]);
                        }
                        else if (opCode == CmepOPCode.PushCableEvent)
                        {
                            cmepResponse = string.Format("[3]{0};", parameters[0]);
                        }
                        else if (opCode == CmepOPCode.PushStatusEvent)
                        {
                            cmepResponse = string.Format("[4]{0},{1},{2},{3};", parameters[0], parameters[1], parameters[2], parameters[3]);
                        }
                        else if (opCode == CmepOPCode.PushPtpSnifferEvent)
                        {
                            cmepResponse = string.Format("[5]{0};", parameters[0]);
                        }
                        else if (opCode == CmepOPCode.PushEdsiEvent)
                        {
                            cmepResponse = string.Format("[6]{0},{1};", parameters[0], parameters[1]);
                        }
                        else if (opCode == CmepOPCode.PushSVSnifferEvent)
                        {
                            cmepResponse = string.Format("[7]{0};", parameters[0]);
                        }
                        else if (opCode == CmepOPCode.PushGooseSnifferEvent)
                        {
                            cmepResponse = string.Format("[8]{0};", parameters[0]);
                        }
                        else if (opCode == CmepOPCode.PushGooseStatusEvent)
                        {
                            cmepResponse = string.Format("[9]{0};", parameters[0]);
                        }
                        else if (opCode == CmepOPCode.PushJsonEvent)
                        {
                            // JSON events pass through without a tag or semicolon.
                            cmepResponse = parameters[0].ToString();
                        }
                        else
                        {
                            throw new IOException("Unsupported push notification OPCode: " + opCode);
                        }
                        // The push's descriptor field becomes the response code. The callback runs
                        // on the read loop, so later frames wait until it returns.
                        responseReceived(new CmepResponse(fd, cmepResponse));
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ObjectDisposedException)
            {
                /// Happens when a disposed io object is closing due to an pending io.
            }
            catch (IOException ex) when (ex.InnerException is Win32Exception win32 && win32.NativeErrorCode == -2146893018)
            {
                // This native error code is rethrown as an AuthenticationException, so callers can
                // tell it apart from other I/O failures.
                exception = new AuthenticationException("SEC_E_ILLEGAL_MESSAGE (0x80090326)", ex);
            }
            catch (IOException) when (cancellation.IsCancellationRequested)
            {
            }
            catch (Exception ex)
            {
                // Other failures are logged with both HResults and become the close cause.
                exception = ex;
                Log.Default.Error(ex, "RunReadLoop error; HResult {0}; Inner HResult {1}: ", ex.HResult, ex.InnerException?.HResult);
            }
            finally
            {
                // Runs on every exit; a null exception marks an orderly stop.
                Close(exception);
            }
        }

        /// <summary>
        /// Payloads of up to 64 KiB are read in one call and larger ones in 64 KiB pieces; e.g.
        /// 150000 bytes are read as 65536, 65536 and 18928.
        /// </summary>
        private static async Task<byte[]> ReadPayload(CmepReaderWriter io, int count, CancellationToken cancellation)
        {
            const int chunkSize = 65536;
            if (count <= chunkSize)
            {
                return await io.ReadBytes(count, cancellation).ConfigureAwait(false);
            }
            using (var payload = new MemoryStream())
            {
                var remaining = count;
                while (remaining > 0)
                {
                    var size = Math.Min(remaining, chunkSize);
                    var chunk = await io.ReadBytes(size, cancellation).ConfigureAwait(false);
                    payload.Write(chunk, 0, chunk.Length);
                    // Subtracts the requested size, not chunk.Length.
                    remaining -= size;
                }
                return payload.ToArray();
            }
        }

        /// <summary>
        /// Sends queued requests one at a time. A request that expects a reply moves to the reply
        /// queue only after its bytes are written, so the read loop sees requests in send order.
        /// This loop does not close the client when it stops.
        /// </summary>
        private static async void RunWriteLoop(CmepReaderWriter io, AsyncQueue<CmepRequest> wq, AsyncQueue<CmepRequest> rq, CancellationToken cancellation)
        {
            try
            {
                // Shared serialization buffer, reused because each write is awaited before the
                // next request is built.
                var buffer = new byte[4096];
                while (!cancellation.IsCancellationRequested)
                {
                    var request = await wq.Dequeue(cancellation).ConfigureAwait(false);
                    try
                    {
                        var (message, messageLength, hasReply) = request.Write(buffer);
                        await io.Write(message, messageLength, cancellation).ConfigureAwait(false);
                        // If closing began during the write, the request is cancelled instead of
                        // being put in a reply queue that nothing drains.
                        if (cancellation.IsCancellationRequested)
                        {
                            request.Completion.TrySetCanceled(cancellation);
                            continue;
                        }
                        if (hasReply)
                        {
                            rq.Enqueue(request);
                        }
                        else
                        {
                            // Data frames expect no reply and complete as soon as they are
                            // written.
                            request.Completion.TrySetResult((0, Array.Empty<object>()));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure here faults only this request, and the loop moves on to the
                        // next.
                        request.Completion.TrySetException(ex);
                    }
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (ObjectDisposedException)
            {
                /// Happens when a disposed io object is closing due to an pending io.
            }
            catch (Exception ex)
            {
                Log.Default.Error(ex, "RunWriteLoop error");
            }
        }

        /// <summary>
        /// One outgoing frame plus the completion its caller awaits; it holds either an opcode with
        /// parameters or a Data chunk for a descriptor.
        /// </summary>
        sealed class CmepRequest
        {
            readonly CancellationToken cancellation;
            readonly object[] parameters;
            readonly int fileDescriptor;
            readonly byte[] data;

            public CmepRequest(
                CancellationToken cancellation,
                CmepOPCode opCode,
                object[] parameters)
                : this(cancellation, opCode, parameters, 0, null)
            {
            }

            public CmepRequest(
                CancellationToken cancellation,
                int fileDescriptor,
                byte[] data)
                : this(cancellation, CmepOPCode.Data, null, fileDescriptor, data)
            {
            }

            private CmepRequest(
                CancellationToken cancellation,
                CmepOPCode opCode,
                object[] parameters,
                int fileDescriptor,
                byte[] data)
            {
                // Each kind needs its body: Data needs bytes, and other opcodes need a parameter
                // array, which may be empty.
                if (opCode == CmepOPCode.Data && data == null)
                {
                    throw new ArgumentNullException(nameof(data));
                }
                if (opCode != CmepOPCode.Data && parameters == null)
                {
                    throw new ArgumentNullException(nameof(parameters));
                }
                this.cancellation = cancellation;
                OPCode = opCode;
                this.parameters = parameters;
                this.fileDescriptor = fileDescriptor;
                this.data = data;
                Completion = new TaskCompletionSource<(int, IReadOnlyList<object>)>();
            }

            public CmepOPCode OPCode { get; }
            public TaskCompletionSource<(int, IReadOnlyList<object>)> Completion { get; }

            /// <summary>
            /// Writes big-endian header fields and then the body into buffer, or into a new array
            /// when the frame is larger. It returns that array, the number of bytes to send and
            /// whether a reply is expected.
            /// </summary>
            public (byte[], int, bool) Write(byte[] buffer)
            {
                // Total frame length including the 16-byte header; e.g. a 100-byte Data chunk
                // gives 116.
                var length = OPCode == CmepOPCode.Data
                    ? (requestHeaderSize + data.Length)
                    : (requestHeaderSize + parameters.Sum(x => x.GetParamByteCount()));
                // Frames larger than the shared buffer get their own array; only the first length
                // bytes of the result are sent.
                var message = length <= buffer.Length ? buffer : new byte[length];
                var offset = 0;
                copy(BinaryPrimitives.GetBytesBigEndian(cmepMagicNumber));
                copy(BinaryPrimitives.GetBytesBigEndian(length));
                copy(BinaryPrimitives.GetBytesBigEndian((int)OPCode));
                var hasReply = false;
                if (OPCode == CmepOPCode.Data)
                {
                    copy(BinaryPrimitives.GetBytesBigEndian(fileDescriptor));
                    copy(data);
                }
                else
                {
                    copy(BinaryPrimitives.GetBytesBigEndian(parameters.Length));
                    foreach (var parameter in parameters)
                    {
                        copy(parameter.GetBytesParam());
                    }
                    hasReply = true;
                }
                return (message, length, hasReply);

                // Appends source at the current offset and advances it; every header field and
                // body piece passes through here in order.
                void copy(Array source)
                {
                    source.CopyTo(message, offset);
                    offset += source.Length;
                }
            }
        }

        /// <summary>
        /// Queues a request and returns a task. The read loop completes it with the reply's
        /// descriptor field and parsed parameters; the token or a close can cancel it instead.
        /// </summary>
        private Task<(int, IReadOnlyList<object>)> RequestReply(CancellationToken cancellation, CmepOPCode opCode, params object[] parameters)
        {
            var request = new CmepRequest(cancellation, opCode, parameters);
            if (cancellation.CanBeCanceled)
            {
                // Cancelling only completes the task: the request is still sent and its reply
                // still consumed, which keeps later replies paired with the right requests.
                cancellation.Register(() => request.Completion.TrySetCanceled());
            }
            var queue = writeQueue;
            if (queue == null)
            {
                throw new OperationCanceledException("Already closed");
            }
            queue.Enqueue(request);
            return request.Completion.Task;
        }
    }
}
