// Stand-in for the CMC relay test set (a device this machine lacks): the CMEP side of its network engine.
// Listens on 127.0.0.1 only. Reads requests (magic, length, opcode, parameter count, parameters), answers
// HelloInit with an engine handle and Exec with the results of DeviceCommands; Data frames are skipped.
// Pushes JSON notifications to subscribers, drops a connection whose watchdog runs out, and advertises
// itself while it runs (Advertisement). Its operator's side (accept an association, change an input, the
// safety state) is the public methods below.
using System.Buffers.Binary;
using System.Net;
using System.Net.Sockets;

namespace CmcDevice
{
    public sealed class DeviceServer : IDisposable
    {
        public const int DefaultPort = 2200;
        const uint magicNumber = 0xAABBCCDB;
        const int requestHeaderSize = 16;
        const int replyHeaderSize = 20;
        const int execOpCode = 14;
        const int helloInitOpCode = 34;
        const int pushJsonOpCode = 44;
        /// <summary>
        /// A refused command answers with this plus its error number; the client subtracts it again.
        /// </summary>
        const int errorStatusBase = 512;
        const char commandSeparator = '§';

        readonly TcpListener listener;
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly List<Session> sessions = new List<Session>();
        /// <summary>
        /// The sequencer's clock.
        /// </summary>
        readonly Timer sequencer;
        string servicesFile;
        int lastHandle;

        /// <param name="port">0 takes any free port; <see cref="Port"/> tells which.</param>
        public DeviceServer(int port = DefaultPort)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            sequencer = new Timer(_ =>
            {
                lock (State)
                {
                    DeviceCommands.Tick(State);
                }
            });
        }

        /// <summary>
        /// Everything the commands set; all connections share it.
        /// </summary>
        public DeviceState State { get; } = new DeviceState();

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// Listens, and advertises the device in the services file that the setting names, if any.
        /// </summary>
        public void Start()
        {
            listener.Start();
            _ = AcceptLoop();
            sequencer.Change(5, 5);
            servicesFile = Advertisement.ServicesFile;
            if (servicesFile != null)
            {
                Advertisement.Write(servicesFile, Advertisement.Name(State), Advertisement.Entry(State, Port));
            }
        }

        public void Dispose()
        {
            if (servicesFile != null && !cancel.IsCancellationRequested)
            {
                Advertisement.Write(servicesFile, Advertisement.Name(State), null);
            }
            cancel.Cancel();
            listener.Stop();
            sequencer.Dispose();
        }

        /// <summary>
        /// Accepts the client that asked to be associated, as its operator would on the device. False when none asked.
        /// </summary>
        public bool AcceptAssociation()
        {
            lock (State)
            {
                return DeviceCommands.Accept(State);
            }
        }

        /// <summary>
        /// A binary input (1 to 10) closes or opens, as a wired contact would.
        /// </summary>
        public void SetInput(int input, bool closed)
        {
            lock (State)
            {
                DeviceCommands.SetInput(State, input, closed);
            }
        }

        /// <summary>
        /// A load overloads an analog output channel ("i1:1": current triple 1, phase 1) or stops doing so.
        /// </summary>
        public void SetOverload(string channel, bool overloaded)
        {
            lock (State)
            {
                _ = overloaded ? State.Overloads.Add(channel) : State.Overloads.Remove(channel);
            }
        }

        /// <summary>
        /// The safety state changes (e.g. 64 ready, 5 fail-safe); safety subscribers hear of it.
        /// </summary>
        public void SetSafetyState(int consolidatedState)
        {
            lock (State)
            {
                State.SafetyState = consolidatedState;
                foreach (var session in sessions)
                {
                    session.Notify("safety", DeviceCommands.SafetyJson(State));
                }
            }
        }

        async Task AcceptLoop()
        {
            try
            {
                while (true)
                {
                    _ = Serve(await listener.AcceptTcpClientAsync(cancel.Token).ConfigureAwait(false));
                }
            }
            catch (Exception ex) when (ex is OperationCanceledException or ObjectDisposedException or SocketException)
            {
            }
        }

        Task Serve(TcpClient client) => Serve(client.GetStream(), client);

        /// <summary>
        /// Serves one CMEP connection over any stream, as over TCP (the Bluetooth side's channels come here);
        /// disposing the connection ends it, which happens at its end and when the device stops.
        /// </summary>
        public async Task Serve(Stream stream, IDisposable connection)
        {
            Session session = null;
            var writing = new SemaphoreSlim(1);
            using (connection)
            using (cancel.Token.Register(connection.Dispose))
            {
                async Task Send(byte[] frame)
                {
                    await writing.WaitAsync(cancel.Token).ConfigureAwait(false);
                    try
                    {
                        await stream.WriteAsync(frame, cancel.Token).ConfigureAwait(false);
                    }
                    finally
                    {
                        writing.Release();
                    }
                }
                var header = new byte[requestHeaderSize];
                try
                {
                    while (true)
                    {
                        // The watchdog: a client that sends nothing for its time is dropped.
                        using var watchdog = CancellationTokenSource.CreateLinkedTokenSource(cancel.Token);
                        if (session?.Watchdog > 0)
                        {
                            watchdog.CancelAfter(session.Watchdog);
                        }
                        await stream.ReadExactlyAsync(header, watchdog.Token).ConfigureAwait(false);
                        if (BinaryPrimitives.ReadUInt32BigEndian(header) != magicNumber)
                        {
                            return;
                        }
                        var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(4)) - requestHeaderSize];
                        await stream.ReadExactlyAsync(body, watchdog.Token).ConfigureAwait(false);
                        var opCode = BinaryPrimitives.ReadInt32BigEndian(header.AsSpan(8));
                        byte[] reply;
                        if (opCode == helloInitOpCode && session == null)
                        {
                            // Parameters: MAC addresses, user, host.
                            var hello = ReadParameters(body);
                            session = new Session(hello[0], hello[1], hello[2], json => _ = Send(Reply(pushJsonOpCode, 0, json)));
                            lock (State)
                            {
                                sessions.Add(session);
                            }
                            reply = Reply(helloInitOpCode, 0, Interlocked.Increment(ref lastHandle));
                        }
                        else if (opCode == execOpCode && session != null)
                        {
                            // Parameters: handle, 0, 1, command, null.
                            reply = Exec(session, ReadParameters(body)[3]);
                        }
                        else
                        {
                            continue;
                        }
                        await Send(reply).ConfigureAwait(false);
                    }
                }
                catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException)
                {
                }
                finally
                {
                    if (session != null)
                    {
                        lock (State)
                        {
                            sessions.Remove(session);
                            DeviceCommands.Release(State, session);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs the '§'-joined commands in order and joins their results the same way; the first
        /// refused command answers for the whole request.
        /// </summary>
        byte[] Exec(Session session, string commands)
        {
            var results = new List<string>();
            foreach (var command in commands.Split(commandSeparator))
            {
                try
                {
                    lock (State)
                    {
                        results.Add(DeviceCommands.Run(State, session, command));
                    }
                }
                catch (DeviceError error)
                {
                    return Reply(execOpCode, errorStatusBase + error.Number, "", "");
                }
            }
            return Reply(execOpCode, 0, "", string.Join(commandSeparator, results));
        }

        /// <summary>
        /// Each parameter is a length and its bytes; only strings are decoded, other values come back empty.
        /// </summary>
        static List<string> ReadParameters(byte[] body)
        {
            var parameters = new List<string>();
            for (var offset = 0; offset < body.Length;)
            {
                var length = BinaryPrimitives.ReadInt32BigEndian(body.AsSpan(offset));
                var value = body.AsSpan(offset + 4, length);
                var text = new char[Math.Max(0, length / 4 - 1)];
                // A string is one 4-byte unit per UTF-16 unit, the last one the terminator.
                for (var i = 0; i < text.Length; i++)
                {
                    text[i] = (char)BinaryPrimitives.ReadUInt32BigEndian(value.Slice(i * 4));
                }
                parameters.Add(new string(text));
                offset += 4 + length;
            }
            return parameters;
        }

        static byte[] Reply(int opCode, int status, params object[] parameters)
        {
            var values = parameters.Select(x => x is int number ? Int32Bytes(number) : StringBytes((string)x)).ToList();
            var reply = new List<byte>();
            reply.AddRange(Int32Bytes(unchecked((int)magicNumber)));
            reply.AddRange(Int32Bytes(replyHeaderSize + values.Sum(x => 4 + x.Length)));
            reply.AddRange(Int32Bytes(opCode));
            reply.AddRange(Int32Bytes(status));
            reply.AddRange(Int32Bytes(parameters.Length));
            foreach (var value in values)
            {
                reply.AddRange(Int32Bytes(value.Length));
                reply.AddRange(value);
            }
            return reply.ToArray();
        }

        static byte[] Int32Bytes(int value)
        {
            var bytes = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(bytes, value);
            return bytes;
        }

        static byte[] StringBytes(string value) => (value + "\0").SelectMany(x => Int32Bytes(x)).ToArray();
    }
}
