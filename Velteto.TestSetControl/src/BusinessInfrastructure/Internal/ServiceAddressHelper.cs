/*
 * Resolves how to reach a device's services. The IP comes from its IP configuration, and each port
 * comes from its capabilities under a service key, with a fixed fallback when the key is absent or
 * unusable.
 */
using System.Net;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class ServiceAddressHelper
    {
        public static (IPAddress Address, int Port) GetCmepAddress(IDeviceInfo deviceInfo, bool secure)
        {
            var address = GetIP(deviceInfo);
            // The secure flag chooses between the SCMEP key with fallback 4200 and the CMEP key
            // with fallback 2200.
            var port = secure ? GetPort(deviceInfo, "SCMEP", 4200) : GetPort(deviceInfo, "CMEP", 2200);
            return (address, port);
        }

        public static (IPAddress Address, int Port) GetCmeppAddress(IDeviceInfo deviceInfo)
        {
            var address = GetIP(deviceInfo);
            var port = GetPort(deviceInfo, "CMEPP", 2204);
            return (address, port);
        }

        public static (IPAddress Address, int Port) GetLapAddress(IDeviceInfo deviceInfo)
        {
            var address = GetIP(deviceInfo);
            var port = GetPort(deviceInfo, "LAP", 2201);
            return (address, port);
        }

        private static IPAddress GetIP(IDeviceInfo device)
        {
            // A null or unparsable address gives a null IPAddress rather than an exception.
            return IPAddress.TryParse(device.IpConfig.Address ?? "", out var address) ? address : null;
        }

        private static int GetPort(IDeviceInfo device, string key, int fallbackPort)
        {
            // A missing key and a non-integer value both fall back; for example, a LAP capability
            // of "abc" gives 2201.
            return device.Capabilities.TryGetValue(key, out var value) && int.TryParse(value, out var port) ? port : fallbackPort;
        }
    }
}
