/*
 * Start begins discovery for a service type and Stop ends it; DeviceFound and DeviceLost report
 * devices in between.
 */
using System;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;
using System.Threading.Tasks;

namespace Velteto.CmcSwift.Presentation.Services
{
    public interface IDeviceDiscoveryService
    {
        event EventHandler<DeviceFoundEventArgs> DeviceFound;
        event EventHandler<DeviceLostEventArgs> DeviceLost;
        Task Start(string serviceType);
        Task Stop();
    }
}
