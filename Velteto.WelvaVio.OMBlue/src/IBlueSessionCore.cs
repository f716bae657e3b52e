using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// What a channel needs of its session: build a frame (the session assigns its sequence number)
    /// and send it, reliable frames until they are acknowledged.
    /// </summary>
    internal interface IBlueSessionCore
    {
        byte[] CreateMessage(OPCode opCode, byte info, ReadOnlySpan<byte> payload);
        ValueTask SendCore(Memory<byte> message, CancellationToken cancellation);
    }
}
