/*
 * Extension method that reads the "OPTSTR" capability of a device info and returns null when that
 * key is absent.
 */
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class DeviceInfoHelper
    {
        public static string GetDeviceOptions(this IDeviceInfo deviceInfo)
        {
            if (!deviceInfo.Capabilities.TryGetValue("OPTSTR", out var result))
            {
                return null;
            }

            return result;
        }
    }
}
