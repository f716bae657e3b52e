/*
 * Contract for a source that raises device-found and device-lost events and exposes three
 * factories that return TransportClient instances.
 */
using System;
using Velteto.NTsil.Core;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

public interface IExternalDeviceControl
{
    event EventHandler<DeviceFoundEventArgs>? DeviceFound;

    event EventHandler<DeviceLostEventArgs>? DeviceLost;

    public Func<TransportClient> CmepClientFactory { get; }

    public Func<TransportClient> CmeppClientFactory { get; }

    public Func<TransportClient> LapClientFactory { get; }
}
