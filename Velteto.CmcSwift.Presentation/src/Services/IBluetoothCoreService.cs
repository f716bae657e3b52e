/*
 * Raises DeviceFound when a device is discovered and exposes three factory delegates, each
 * returning a TransportClient for its own client kind.
 */
using Velteto.NTsil.Core;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;
using System;

namespace Velteto.CmcSwift.Presentation.Services
{
    public interface IBluetoothCoreService
    {
        event EventHandler<DeviceFoundEventArgs> DeviceFound;
        Func<TransportClient> CmepClientFactory { get; }
        Func<TransportClient> CmeppClientFactory { get; }
        Func<TransportClient> LapClientFactory { get; }
    }
}
