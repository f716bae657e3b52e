/*
 * Discovers devices over Ethernet, over USB or by manual IP string, and reports them through
 * DeviceAdded. It also creates command, binary command and log clients for a given device.
 */
using System;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public interface IDeviceControl : IDisposable
    {
        event EventHandler<GenericEventArgs<IDeviceInfo>> DeviceAdded;

        Task<DiscoveryStatus> StartDiscoveryAsync(bool useEthernet, bool useUsb);
        void StopDiscovery();
        Task AddDeviceManually(string ipAddress);

        ICmepClient CreateCmepClient(IDeviceInfo device);
        ICmeppClient CreateCmeppClient(IDeviceInfo device);
        ILogReader CreateLogReader(IDeviceInfo device);
    }
}
