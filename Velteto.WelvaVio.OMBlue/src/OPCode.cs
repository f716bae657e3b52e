namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// Message type in the low seven bits of a frame's first byte; the high bit marks a reliable frame.
    /// None frames carry only an ack: they are sent unreliable and never reach ReceiveMessage.
    /// </summary>
    internal enum OPCode : byte
    {
        None = 0,
        NoAction = None,
        Hello = 1,
        HelloResp = 2,
        GetInfo = 3,
        GetInfoResp = 4,
        InfoChange = 5,
        Connect = 6,
        ConnectAck = 7,
        ConnectNack = 8,
        Disconnect = 9,
        DisconnectAck = 10,
        Data = 11,
        DataPart = 12,
        Eof = 13,
    }
}
