// Stand-in for the CMC relay test set: the device's end of one OMBlue link, the peer of Velteto.WelvaVio.OMBlue's OMBlueSession, with
// its framing (OPCode, ChecksumHelper, InfoIndex) and channels (OMBlueChannel). It answers Hello and GetInfo with the
// device's identity, opens the CMEP channel that the app asks for and serves CMEP on it through DeviceServer, and
// acknowledges each reliable frame; a repeated one is dropped. Its own frames are sent once: its loopback link loses none.
using System.Buffers.Binary;
using System.Text;
using Velteto.WelvaVio.OMBlue;

namespace CmcDevice
{
    sealed class OMBluePeer : IBlueSessionCore
    {
        const byte reliableFlag = 0x80;
        const byte protocolVersion = 1;
        const int headerLength = OMBlueSession.messageHeaderLength;
        const int crcLength = OMBlueSession.messageCrcLength;
        /// <summary>
        /// The ports that GetInfo lists (ISB1...) and Connect opens.
        /// </summary>
        static readonly string[] ports = { "CMEP" };

        readonly DeviceServer device;
        readonly Stream stream;
        readonly SemaphoreSlim writing = new SemaphoreSlim(1);
        readonly Dictionary<byte, OMBlueChannel> channels = new Dictionary<byte, OMBlueChannel>();
        byte txSeq;
        byte rxSeq;
        byte ackSent;

        public OMBluePeer(DeviceServer device, Stream stream)
        {
            this.device = device;
            this.stream = stream;
        }

        /// <summary>
        /// Reads frames until the link ends or is cancelled, then closes its channels and the stream.
        /// </summary>
        public async Task Run(CancellationToken cancellation)
        {
            var header = new byte[headerLength];
            try
            {
                while (true)
                {
                    await stream.ReadExactlyAsync(header, cancellation).ConfigureAwait(false);
                    var length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
                    // Without a header to trust there is no next frame to find: the link is dropped.
                    if (!ChecksumHelper.VerifyHeaderChecksum(header) || length < headerLength + crcLength)
                    {
                        return;
                    }
                    var frame = new byte[length];
                    header.CopyTo(frame, 0);
                    await stream.ReadExactlyAsync(frame.AsMemory(headerLength), cancellation).ConfigureAwait(false);
                    var seq = (byte)(frame[4] & 0xF);
                    // A frame without the flag only acknowledges; a reliable one must be the next in sequence.
                    if (!ChecksumHelper.VerifyMessageChecksum(frame) || (frame[0] & reliableFlag) == 0 || seq != Increment(rxSeq))
                    {
                        continue;
                    }
                    rxSeq = seq;
                    await Receive((OPCode)(frame[0] & ~reliableFlag), frame[1], frame.AsMemory(headerLength..^crcLength)).ConfigureAwait(false);
                    if (ackSent != rxSeq)
                    {
                        await Send(OPCode.NoAction).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException or OperationCanceledException or ObjectDisposedException)
            {
            }
            finally
            {
                List<OMBlueChannel> open;
                lock (channels)
                {
                    open = channels.Values.ToList();
                    channels.Clear();
                }
                open.ForEach(x => x.Close());
                stream.Dispose();
            }
        }

        async Task Receive(OPCode opCode, byte info, ReadOnlyMemory<byte> payload)
        {
            switch (opCode)
            {
                case OPCode.Hello:
                    await Send(OPCode.HelloResp, protocolVersion).ConfigureAwait(false);
                    break;
                case OPCode.GetInfo:
                    await Send(OPCode.GetInfoResp, 0, Info(payload.Span)).ConfigureAwait(false);
                    break;
                case OPCode.Connect:
                    var port = Encoding.UTF8.GetString(payload.Span);
                    OMBlueChannel channel = null;
                    lock (channels)
                    {
                        if (ports.Contains(port) && !channels.ContainsKey(info))
                        {
                            channels[info] = channel = new OMBlueChannel(this, info, port, _ => { });
                        }
                    }
                    await Send(channel != null ? OPCode.ConnectAck : OPCode.ConnectNack, info).ConfigureAwait(false);
                    if (channel != null)
                    {
                        _ = device.Serve(channel.Stream, new ChannelConnection(this, channel));
                    }
                    break;
                case OPCode.Disconnect:
                    await Send(OPCode.DisconnectAck, info).ConfigureAwait(false);
                    Remove(info)?.Close();
                    break;
                case OPCode.Eof:
                    Remove(info)?.Close();
                    break;
                case OPCode.Data:
                case OPCode.DataPart:
                    lock (channels)
                    {
                        channels.GetValueOrDefault(info)?.ReceivedData(payload);
                    }
                    break;
            }
        }

        /// <summary>
        /// The entries (index, length, UTF-8 value) asked for that the device has; others are left out.
        /// </summary>
        byte[] Info(ReadOnlySpan<byte> indexes)
        {
            var state = device.State;
            var entries = new List<byte>();
            foreach (var index in indexes)
            {
                var value = (InfoIndex)index switch
                {
                    InfoIndex.Model => state.Model,
                    InfoIndex.SerialNumber => state.SerialNumber,
                    InfoIndex.FriendlyName => state.Name,
                    InfoIndex.FWVersion => state.Firmware,
                    InfoIndex.MinClientVersion => state.MinClientVersion,
                    >= InfoIndex.ISB1 and <= InfoIndex.ISB64 => ports.ElementAtOrDefault(index - (int)InfoIndex.ISB1),
                    _ => null,
                };
                if (value != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(value);
                    entries.Add(index);
                    entries.Add((byte)bytes.Length);
                    entries.AddRange(bytes);
                }
            }
            return entries.ToArray();
        }

        OMBlueChannel Remove(byte index)
        {
            lock (channels)
            {
                return channels.Remove(index, out var channel) ? channel : null;
            }
        }

        Task Send(OPCode opCode, byte info = 0, ReadOnlySpan<byte> payload = default)
            => ((IBlueSessionCore)this).SendCore(((IBlueSessionCore)this).CreateMessage(opCode, info, payload), CancellationToken.None).AsTask();

        /// <summary>
        /// Opcode (with the flag on all but NoAction), info, length, then the sequence byte and both checksums,
        /// which SendCore fills in.
        /// </summary>
        byte[] IBlueSessionCore.CreateMessage(OPCode opCode, byte info, ReadOnlySpan<byte> payload)
        {
            var message = new byte[headerLength + payload.Length + crcLength];
            message[0] = opCode == OPCode.NoAction ? (byte)opCode : (byte)((byte)opCode | reliableFlag);
            message[1] = info;
            BinaryPrimitives.WriteUInt16BigEndian(message.AsSpan(2), (ushort)message.Length);
            payload.CopyTo(message.AsSpan(headerLength));
            return message;
        }

        /// <summary>
        /// Numbers the frame as it goes out, so frames from the channels and from the read loop stay in order,
        /// and acknowledges all received so far.
        /// </summary>
        async ValueTask IBlueSessionCore.SendCore(Memory<byte> message, CancellationToken cancellation)
        {
            await writing.WaitAsync(cancellation).ConfigureAwait(false);
            try
            {
                var seq = (message.Span[0] & reliableFlag) != 0 ? txSeq = Increment(txSeq) : (byte)0;
                ackSent = rxSeq;
                message.Span[4] = (byte)(ackSent << 4 | seq);
                ChecksumHelper.ApplyChecksum(message.Span);
                await stream.WriteAsync(message, cancellation).ConfigureAwait(false);
            }
            finally
            {
                writing.Release();
            }
        }

        static byte Increment(byte seq) => (byte)((seq + 1) & 0xF);

        /// <summary>
        /// The CMEP connection on a channel: ending it (the device's side is done, or the device stops) tells the app.
        /// </summary>
        sealed class ChannelConnection : IDisposable
        {
            readonly OMBluePeer peer;
            readonly OMBlueChannel channel;

            public ChannelConnection(OMBluePeer peer, OMBlueChannel channel)
            {
                this.peer = peer;
                this.channel = channel;
            }

            public void Dispose()
            {
                lock (peer.channels)
                {
                    if (peer.channels.GetValueOrDefault(channel.Index) != channel)
                    {
                        return;
                    }
                    peer.channels.Remove(channel.Index);
                }
                channel.Close();
                _ = peer.Send(OPCode.Disconnect, channel.Index).ContinueWith(x => x.Exception, TaskScheduler.Default);
            }
        }
    }
}
