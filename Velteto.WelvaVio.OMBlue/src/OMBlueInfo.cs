using System.Collections.Generic;

namespace Velteto.WelvaVio.OMBlue
{
    /// <summary>
    /// Device information from a GetInfoResp; values the device did not send are empty.
    /// </summary>
    public sealed record OMBlueInfo(string Model, string SerialNumber, string FriendlyName, string FirmwareVersion, string Mode, string MinClientVersion, IReadOnlyList<string> SupportedPorts);
}
