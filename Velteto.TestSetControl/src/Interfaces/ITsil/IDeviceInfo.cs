/*
 * Describes one discovered device: its identity and version strings, IP configuration and
 * capabilities, plus availability, reachability and association flags, each of which has a change
 * event.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.Interfaces.ITsil
{
    public interface IDeviceInfo
    {
        string Model { get; }
        string SerialNumber { get; }
        string NicName { get; }
        string HardwareAddress { get; }
        bool IsUsbDevice { get; }
        string MinClientVersion { get; }
        string SoftwareVersion { get; }
        IpConfig IpConfig { get; }

        bool IsAvailable { get; }
        bool IsReachable { get; }
        bool IsAssociated { get; }

        string Name { get; }

        IReadOnlyDictionary<string, string> Capabilities { get; }

        event EventHandler IsAvailableChanged;
        event EventHandler IsReachableChanged;
        event EventHandler IsAssociatedChanged;
        event EventHandler NameChanged;
        event EventHandler IpConfigChanged;

        /// <summary>
        /// Changing the IP configuration runs asynchronously; IpConfigChanged is the event tied to
        /// the IpConfig property.
        /// </summary>
        Task SetIPConfig(IpConfig newConfig);
    }
}
