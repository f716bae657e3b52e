/*
 * Runs a framed request/reply protocol over a transport stream. Each frame is a 20-byte big-endian
 * header (magic number, total length, opcode, request id, one parameter) followed by a payload.
 * Connect claims the transport, exchanges Hello frames and then starts a background read loop that
 * routes incoming frames. Reply frames complete the Execute call with the matching request id,
 * Data frames are queued per file descriptor for ReadData, and Push frames go to the constructor's
 * callback. All writes pass through one semaphore, and closing cancels the shared token source,
 * disposes stream and transport and cancels every pending Execute.
 */
namespace Velteto.NTsil.Cmep;

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Velteto.NTsil.Cmep.Engine;
using Velteto.NTsil.Cmep.Foundation;
using Velteto.NTsil.Cmep.Logging;
using Velteto.NTsil.Core;

public class CmeppClient : ClientBase
{
    /// <summary>
    /// Expected first header field of every frame in both directions; a mismatch on read ends the
    /// connection with an IOException.
    /// </summary>
    private const uint cmeppMagicNumber = 0xAABCCBAA;
    /// <summary>
    /// Five 4-byte fields: magic number, message length, opcode, request id and Param1. The length
    /// field counts these bytes plus the payload.
    /// </summary>
    private const int headerSize = 20;

    private readonly Action<CmeppResponse> responseReceived;
    /// <summary>
    /// Pending Execute calls keyed by request id; the read loop removes an entry when its Reply
    /// arrives.
    /// </summary>
    private readonly ConcurrentDictionary<int, CmeppRequest> replyQueue;
    /// <summary>
    /// One queue per file descriptor, created on first use by either ReadData or the read loop, so
    /// data that arrives before anyone reads is buffered.
    /// </summary>
    private readonly ConcurrentDictionary<int, AsyncQueue<byte[]>> readDataTasks;
    private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
    private TransportClient? client;
    private NetworkReaderWriter? netIO;
    /// <summary>
    /// Cancelled whenever the client is not connected; the public methods check it first, so they
    /// fail fast while closed.
    /// </summary>
    private CancellationTokenSource cancel;
    /// <summary>
    /// Last issued request id, incremented atomically, so the first Execute uses 1.
    /// </summary>
    private int executeRequestId;

    public CmeppClient(Action<CmeppResponse> responseReceived, Action<Exception?>? closed = null)
        : base(closed)
    {
        this.responseReceived = responseReceived ?? throw new ArgumentNullException(nameof(responseReceived));
        this.replyQueue = new ConcurrentDictionary<int, CmeppRequest>();
        this.readDataTasks = new ConcurrentDictionary<int, AsyncQueue<byte[]>>();

        this.cancel = new CancellationTokenSource();
        this.cancel.Cancel(); // The client is initially in closed mode (until connected)
    }

    public Task Connect(IPAddress ipAddress, int port, string? hostName = null, CancellationToken cancellation = default)
    {
        if (ipAddress is null)
            throw new ArgumentNullException(nameof(ipAddress));

        var transport = new TcpTransportClient(ipAddress, port, null, null);
        Log.Default.Trace("CMEPP connect to {0}:{1}", ipAddress, port);
        return this.Connect(transport, hostName, cancellation);
    }

    public async Task Connect(TransportClient transport, string? hostName = null, CancellationToken cancellation = default)
    {
        if (transport is null)
            throw new ArgumentNullException(nameof(transport));
        // Atomically claims the instance for this transport; a second Connect while one is open or
        // in progress fails here.
        if (Interlocked.CompareExchange(ref this.client, transport, null) is not null)
            throw new InvalidOperationException("Client is already open");

        try
        {
            this.NotifyConnectStarted();
            await transport.Connect(cancellation).ConfigureAwait(false);
            var io = new NetworkReaderWriter(transport.GetStream());
            if (Interlocked.CompareExchange(ref this.netIO, io, null) is not null)
                throw new InvalidOperationException("Another connect was called (race-condition)");

            // The Hello payload is the host name as ASCII with a trailing zero byte, falling back
            // to the machine name.
            hostName ??= Environment.MachineName;
            Log.Default.Trace("CMEPP send hello with host:{0}", hostName);
            await this.Write(new CmeppData(CmeppOPCode.Hello, 0, 0, System.Text.Encoding.ASCII.GetBytes(hostName + "\0")), cancellation)
                      .ConfigureAwait(false);
            // Read directly, before the read loop exists, so nothing else can consume the answer;
            // any opcode other than Hello aborts the connect.
            var hello = await this.Read(cancellation).ConfigureAwait(false);
            if (hello.OPCode != CmeppOPCode.Hello)
                throw new IOException("Init response had wrong opcode: " + hello.OPCode);

            // Only after the handshake is the pre-cancelled source replaced, which is what lets
            // Execute, WriteData and ReadData start working.
            var localCancel = new CancellationTokenSource();
            Interlocked.Exchange(ref this.cancel, localCancel);
            // Not awaited; it runs until the token is cancelled or a read fails, and then closes
            // the client.
            this.RunReadLoop(localCancel.Token);
        }
        catch (Exception error)
        {
            // Undoes the partial connect, disposing stream and transport, before the error reaches
            // the caller.
            this.Close(error);
            throw;
        }

        this.NotifyConnectFinished();
    }

    public async Task<CmeppResponse> Execute(byte[] command, CancellationToken cancellation = default)
    {
        if (command is null)
            throw new ArgumentNullException(nameof(command));
        this.cancel.Token.ThrowIfCancellationRequested();

        var request = new CmeppRequest(Interlocked.Increment(ref this.executeRequestId));

        // Cancelling the caller's token settles only this request's completion; a Reply that still
        // arrives is removed by the read loop and has no further effect.
        if (cancellation.CanBeCanceled)
        {
            cancellation.Register(() =>
            {
                request.Completion.TrySetCanceled();
            });
        }

        // Registered before the frame is written, so a Reply that arrives right after the write
        // still finds its request.
        if (!this.replyQueue.TryAdd(request.RequestId, request))
            throw new InvalidOperationException("Could not add request. Possible race-condition!");

        // Write errors are stored in the completion instead of thrown, so the single await below
        // surfaces them along with cancellation and the reply.
        try
        {
            await this.Write(new CmeppData(CmeppOPCode.Exec, request.RequestId, 0, command), cancellation)
                      .ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            request.Completion.TrySetCanceled(cancellation);
        }
        catch (Exception err)
        {
            request.Completion.TrySetException(err);
        }

        var result = await request.Completion.Task.ConfigureAwait(false);
        // Param1 of the Reply frame becomes Status and its payload becomes Result.
        return new CmeppResponse(result.Param1, result.Data);
    }

    public Task WriteData(int fileDescriptor, byte[] data, int offset, int count, CancellationToken cancellation = default)
    {
        if (data is null)
            throw new ArgumentNullException(nameof(data));
        this.cancel.Token.ThrowIfCancellationRequested();

        // Copies only when a slice is asked for. For example, offset 2 and count 3 on a 10-byte
        // array sends bytes 2 to 4, while offset 0 and count 10 sends the array itself.
        var buffer = offset == 0 && count == data.Length ? data : data.Skip(offset).Take(count).ToArray();
        // The descriptor travels in the request id field; Param1 is zero.
        return this.Write(new CmeppData(CmeppOPCode.Data, fileDescriptor, 0, buffer), cancellation);
    }

    public Task<byte[]> ReadData(int fileDescriptor, CancellationToken cancellation = default)
    {
        this.cancel.Token.ThrowIfCancellationRequested();

        // The same per-descriptor queue the read loop fills, so successive calls return Data
        // payloads in arrival order.
        var queue = this.readDataTasks.GetOrAdd(fileDescriptor, fd => new AsyncQueue<byte[]>());
        return this.DequeueLinked(queue, cancellation);
    }

    private async Task<byte[]> DequeueLinked(AsyncQueue<byte[]> queue, CancellationToken cancellation)
    {
        // Ends the wait on either the caller's token or client closing. The method is async so the
        // linked source is disposed only after the dequeue completes.
        using var linked = CancellationTokenSource.CreateLinkedTokenSource(cancellation, this.cancel.Token);
        return await queue.Dequeue(linked.Token).ConfigureAwait(false);
    }

    /// <summary>
    /// Stream bound to one descriptor that reads and writes through this client's ReadData and
    /// WriteData.
    /// </summary>
    public Stream CreateStream(int fileDescriptor)
        => new CmepStream(fileDescriptor, this.ReadData, this.WriteData);

    private protected override void OnClosing(Exception? exception)
    {
        // Cancelled first, so the read loop and any waiting ReadData see cancellation before the
        // stream is disposed.
        this.cancel.Cancel();
        Interlocked.Exchange(ref this.netIO, null)?.Dispose();
        Interlocked.Exchange(ref this.client, null)?.Dispose();

        // Every pending Execute ends as cancelled rather than waiting for a Reply that can no
        // longer arrive.
        foreach (var request in this.replyQueue.Values)
            request.Completion.TrySetCanceled();
        this.replyQueue.Clear();
        // Queued but unread data is dropped.
        this.readDataTasks.Clear();
    }

    private async void RunReadLoop(CancellationToken cancellation)
    {
        Exception? exception = null;
        try
        {
            while (!cancellation.IsCancellationRequested)
            {
                // Frames are handled one at a time in arrival order, so a slow responseReceived
                // callback delays all later frames.
                var data = await this.Read(cancellation).ConfigureAwait(false);
                if (data.OPCode == CmeppOPCode.Data)
                {
                    var fd = data.RequestId;
                    // For Data frames the request id field carries the file descriptor, matching
                    // WriteData.
                    var queue = this.readDataTasks.GetOrAdd(fd, _ => new AsyncQueue<byte[]>());
                    queue.Enqueue(data.Data);
                }
                else if (data.OPCode == CmeppOPCode.Reply)
                {
                    // A Reply whose id is not pending throws, which ends the loop and closes the
                    // client with that error.
                    if (!this.replyQueue.TryRemove(data.RequestId, out var request))
                        throw new InvalidOperationException("Could not find the request. Possible race-condition!");

                    request.Completion.TrySetResult(data);
                }
                else if (data.OPCode == CmeppOPCode.Push)
                {
                    this.responseReceived(new CmeppResponse(data.Param1, data.Data));
                }
                else
                {
                    // Any other opcode, Hello included, is rejected after the handshake and closes
                    // the client with this error.
                    throw new NotSupportedException("The OPCode is not supported: " + data.OPCode);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch (ObjectDisposedException)
        {
        }
        catch (IOException) when (cancellation.IsCancellationRequested)
        {
        }
        catch (Exception error)
        {
            // Only unexpected errors are logged and passed to Close. Cancellation, disposal and IO
            // errors after cancellation count as an ordinary close with no exception.
            exception = error;
            Log.Default.Error(error, "RunReadLoop error; HResult {0}; Inner HResult {1}: ", error.HResult, error.InnerException?.HResult);
        }
        finally
        {
            // Runs on every exit path, so the client is closed whenever the loop ends.
            this.Close(exception);
        }
    }

    private async Task<CmeppData> Read(CancellationToken cancellation)
    {
        // Taken once into a local so a concurrent close that nulls the field cannot change the
        // reader mid-frame; a closed client reads as cancellation.
        var io = this.netIO;
        if (io is null)
            throw new OperationCanceledException("Already closed");

        var magicNumber = await io.ReadUInt32(cancellation).ConfigureAwait(false);
        if (magicNumber != cmeppMagicNumber)
            throw new IOException("Wrong magic number in CMEPP reply.");

        var messageLength = await io.ReadInt32(cancellation).ConfigureAwait(false);
        // The length includes the header, so values below 20 cannot be valid; 26 means a 6-byte
        // payload.
        if (messageLength < headerSize)
            throw new IOException("Invalid message length in CMEPP reply: " + messageLength);
        var opCode = (CmeppOPCode)(await io.ReadInt32(cancellation).ConfigureAwait(false));

        // Numbers that are not a declared opcode are rejected before the rest of the frame is
        // read.
        if (!Enum.IsDefined(typeof(CmeppOPCode), opCode))
            throw new IOException("Unsupported OPCode: " + opCode);

        var requestId = await io.ReadInt32(cancellation).ConfigureAwait(false);
        var param1 = await io.ReadInt32(cancellation).ConfigureAwait(false);
        var data = await io.ReadBytes(messageLength - headerSize, cancellation).ConfigureAwait(false);

        return new CmeppData(opCode, requestId, param1, data);
    }

    private async Task Write(CmeppData data, CancellationToken cancellation)
    {
        var io = this.netIO;
        if (io is null)
            throw new OperationCanceledException("Already closed");

        // Built before taking the lock, so the lock is held only for the two stream writes.
        var header = new byte[headerSize];
        var offset = 0;
        // Copies each big-endian field into the header at the running offset, in the order listed
        // below.
        void append(Array source)
        {
            source.CopyTo(header, offset);
            offset += source.Length;
        }
        append(BinaryPrimitives.GetBytesBigEndian(cmeppMagicNumber));               // magicNumber
        append(BinaryPrimitives.GetBytesBigEndian(headerSize + data.Data.Length));  // messageLength
        append(BinaryPrimitives.GetBytesBigEndian((int)data.OPCode));               // OPCode
        append(BinaryPrimitives.GetBytesBigEndian(data.RequestId));                 // RequestId
        append(BinaryPrimitives.GetBytesBigEndian(data.Param1));                    // Param1

        // Header and payload are written under one lock, so concurrent callers cannot interleave
        // parts of different frames.
        await this.writeLock.WaitAsync(cancellation).ConfigureAwait(false);
        try
        {
            await io.Write(header, cancellation).ConfigureAwait(false);
            await io.Write(data.Data, cancellation).ConfigureAwait(false);
        }
        finally
        {
            this.writeLock.Release();
        }
    }

    /// <summary>
    /// Pairs a request id with the completion that the read loop, close or cancellation settles.
    /// </summary>
    private sealed class CmeppRequest
    {
        public CmeppRequest(int requestId)
        {
            this.RequestId = requestId;
            this.Completion = new TaskCompletionSource<CmeppData>();
        }
        public int RequestId { get; }
        public TaskCompletionSource<CmeppData> Completion { get; }
    }
}
