/*
 * Runs a log-streaming protocol whose frames start with a magic number, total length and opcode,
 * followed by opcode-specific fields. Connect opens the transport, waits for the server's Accept
 * frame, sends Init with the requested count and starts a read loop. The loop turns each Data
 * frame into a LapData record passed to the notification callback. SetLevel sends a LogLevel
 * request after connecting. Any read failure other than cancellation or disposal is logged and
 * closes the client, and closing cancels the loop and disposes stream and transport.
 */
namespace Velteto.NTsil.Cmep;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Velteto.NTsil.Cmep.Foundation;
using Velteto.NTsil.Cmep.LogAgentProtocol;
using Velteto.NTsil.Cmep.Logging;
using Velteto.NTsil.Core;

public class LapClient : ClientBase
{
    /// <summary>
    /// First field of every frame; a mismatch on read closes the connection with an IOException.
    /// </summary>
    private const uint lapMagicNumber = 0xABCD0001;
    /// <summary>
    /// Bytes of magic number, length and opcode that precede the parameters; the length field
    /// counts them too.
    /// </summary>
    private const int requestHeaderSize = 12;

    private readonly Action<LapNotification> notifications;
    private TransportClient? client;
    private NetworkReaderWriter? netIO;
    /// <summary>
    /// Null until a connect reaches the handshake, hence the null-conditional cancel in OnClosing.
    /// </summary>
    private CancellationTokenSource? cancel;

    public LapClient(Action<LapNotification> notifications, Action<Exception?>? closed = null)
        : base(closed)
    {
        this.notifications = notifications ?? throw new ArgumentNullException(nameof(notifications));
    }

    public Task Connect(IPAddress ipAddress, int port, int lastCount, CancellationToken cancellation = default)
    {
        if (ipAddress is null)
            throw new ArgumentNullException(nameof(ipAddress));

        var transport = new TcpTransportClient(ipAddress, port, null, null);
        return this.Connect(transport, lastCount, cancellation);
    }

    public async Task Connect(TransportClient transport, int lastCount, CancellationToken cancellation = default)
    {
        if (transport is null)
            throw new ArgumentNullException(nameof(transport));
        // Atomically claims the instance; a second Connect while one is open fails here.
        if (Interlocked.CompareExchange(ref this.client, transport, null) is not null)
            throw new InvalidOperationException("Client is already open");

        try
        {
            this.NotifyConnectStarted();
            await transport.Connect(cancellation).ConfigureAwait(false);
            var io = new NetworkReaderWriter(transport.GetStream());
            if (Interlocked.CompareExchange(ref this.netIO, io, null) is not null)
                throw new InvalidOperationException("Another connect was called (race-condition)");

            // Created before the handshake, so a close during it already has a source to cancel.
            var localCancel = new CancellationTokenSource();
            Interlocked.Exchange(ref this.cancel, localCancel);
            // The server speaks first, and anything but Accept aborts the connect.
            var response = await this.Read(cancellation).ConfigureAwait(false);
            if (response.opCode != LapOPCode.Accept)
                throw new IOException("Server did not accept. OPCode: " + response.opCode);

            // lastCount is sent as the single Init parameter, and only after Accept.
            await this.Write(cancellation, LapOPCode.Init, lastCount)
                .ConfigureAwait(false);

            this.RunReadLoop(localCancel.Token);
        }
        catch (Exception error)
        {
            // Disposes the partial connection before the error propagates.
            this.Close(error);
            throw;
        }

        this.NotifyConnectFinished();
    }
    private protected override void OnClosing(Exception? exception)
    {
        this.cancel?.Cancel();
        Interlocked.Exchange(ref this.netIO, null)?.Dispose();
        Interlocked.Exchange(ref this.client, null)?.Dispose();
    }

    /// <summary>
    /// Sends a zero, the level and the application name; a null name goes out as an empty string
    /// with length 0.
    /// </summary>
    public Task SetLevel(LapLogLevel level, string applicationName, CancellationToken cancellation = default)
        => this.Write(cancellation, LapOPCode.LogLevel, 0, (int)level, applicationName ?? "");

    private async void RunReadLoop(CancellationToken cancellation)
    {
        Exception? exception = null;
        try
        {
            while (!cancellation.IsCancellationRequested)
            {
                // Frames are handled one at a time, and the notification callback runs on this
                // loop, so a slow callback delays later frames.
                var (opCode, arguments) = await this.Read(cancellation).ConfigureAwait(false);
                if (opCode == LapOPCode.Data)
                {
                    // The timestamp is seconds plus microseconds since 1970-01-01 with unspecified
                    // kind: seconds 60 and microseconds 250000 give 00:01:00.250. A nonzero eof
                    // field becomes true.
                    var data = new LapData(
                        (int)arguments[0] != 0,
                        new DateTime(1970, 1, 1) + TimeSpan.FromSeconds((uint)arguments[1]) + TimeSpan.FromMilliseconds((uint)arguments[2] / 1000.0),
                        (LapLogLevel)arguments[3],
                        (int)arguments[4],
                        (int)arguments[5],
                        (string)arguments[6],
                        (string)arguments[7]);
                    this.notifications(new LapNotification(data));
                }
                else if (new LapOPCode[] { LapOPCode.ServerFull, LapOPCode.BadMessage, LapOPCode.ReadTimeout }.Contains(opCode))
                {
                    Log.Default.Error(null, "{0}: Read opCode: {1}", nameof(LapClient), opCode);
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
            // Only unexpected errors are logged and handed to Close; cancellation, disposal and IO
            // errors after cancellation close quietly.
            exception = error;
            Log.Default.Error(error, "{0}: RunReadLoop error; HResult {1}; Inner HResult {2}: ", nameof(LapClient), error.HResult, error.InnerException?.HResult);
        }
        finally
        {
            // Closes the client whenever the loop ends, whatever the reason.
            this.Close(exception);
        }
    }

    private async Task<(LapOPCode opCode, IReadOnlyList<object> arguments)> Read(CancellationToken cancellation)
    {
        // Read once into a local; a closed client reads as cancellation.
        var io = this.netIO;
        if (io is null)
            throw new OperationCanceledException("Already closed");

        var magicNumber = await io.ReadUInt32(cancellation).ConfigureAwait(false);
        if (magicNumber != lapMagicNumber)
            throw new IOException("Wrong magic number in LAP reply.");

        var messageLength = await io.ReadInt32(cancellation).ConfigureAwait(false);
        var opCode = (LapOPCode)(await io.ReadInt32(cancellation).ConfigureAwait(false));
        // Undefined opcodes are rejected before any payload is read.
        if (!Enum.IsDefined(typeof(LapOPCode), opCode))
            throw new IOException("Unsupported OPCode: " + opCode);

        // Frames other than Data yield an empty argument list.
        var arguments = Array.Empty<object>();
        if (opCode == LapOPCode.Data)
        {
            // Data frames carry eight numeric fields, then the two strings whose lengths came
            // last. The argument order built below is the index order RunReadLoop casts from.
            var eof = await io.ReadInt32(cancellation).ConfigureAwait(false);
            var seconds = await io.ReadUInt32(cancellation).ConfigureAwait(false);
            var microSeconds = await io.ReadUInt32(cancellation).ConfigureAwait(false);
            var logLevel = (LapLogLevel)(await io.ReadInt32(cancellation).ConfigureAwait(false));
            var clientId = await io.ReadInt32(cancellation).ConfigureAwait(false);
            var tag = await io.ReadInt32(cancellation).ConfigureAwait(false);
            var applicationNameLength = await io.ReadInt32(cancellation).ConfigureAwait(false);
            var logMessageLength = await io.ReadInt32(cancellation).ConfigureAwait(false);
            // Checked before ReadBytes, so a negative length never reaches it.
            if (applicationNameLength < 0 || logMessageLength < 0)
                throw new IOException("Invalid string length in LAP reply.");
            var applicationName = LapPrimitives.ReadString(await io.ReadBytes(applicationNameLength, cancellation).ConfigureAwait(false));
            var logMessage = LapPrimitives.ReadString(await io.ReadBytes(logMessageLength, cancellation).ConfigureAwait(false));
            arguments = new object[] { eof, seconds, microSeconds, logLevel, clientId, tag, applicationName, logMessage };
        }
        else if (opCode == LapOPCode.LogLevel)
        {
            // A LogLevel frame from the server throws; the read loop logs this and closes the
            // client.
            throw new NotSupportedException("Get LogLevel");
        }

        return (opCode, arguments);
    }
    private async Task Write(CancellationToken cancellation, LapOPCode opCode, params object[] parameters)
    {
        // Each string counts a 4-byte length plus its ASCII bytes, so for SetLevel with the name
        // "app" the string adds 7 bytes to the header and the two numbers.
        var messageLength = requestHeaderSize + parameters.Select(LapPrimitives.GetByteCount).Sum();

        var io = this.netIO;
        if (io is null)
            throw new OperationCanceledException("Already closed");

        await io.Write(lapMagicNumber, cancellation).ConfigureAwait(false);
        await io.Write((int)messageLength, cancellation).ConfigureAwait(false);
        await io.Write((int)opCode, cancellation).ConfigureAwait(false);

        foreach (var parameter in parameters)
        {
            // Strings are preceded by their length as a big-endian integer; other values go out as
            // their big-endian bytes.
            if (parameter is string str)
                await io.Write(LapPrimitives.GetBytes(str.Length), cancellation).ConfigureAwait(false);
            await io.Write(LapPrimitives.GetBytes(parameter), cancellation).ConfigureAwait(false);
        }
    }
}
