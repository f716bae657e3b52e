/*
 * Event arguments that carry a single device identifier string.
 */
using System;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

public class DeviceLostEventArgs : EventArgs
{
    public DeviceLostEventArgs(string deviceId)
    {
        DeviceId = deviceId;
    }

    public string DeviceId { get; }
}
