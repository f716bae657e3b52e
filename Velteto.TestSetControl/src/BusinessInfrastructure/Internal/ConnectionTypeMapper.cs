/*
 * Maps a network interface name to a ConnectionType by exact match first, then by a "WLAN" prefix,
 * and falls back to Eth for any other name.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class ConnectionTypeMapper
    {
        public static ConnectionType FromNicName(string nicName)
        {
            switch (nicName)
            {
                case "Remote":
                    return ConnectionType.Remote;
                case "USB":
                    return ConnectionType.Usb;
                case "Bluetooth":
                    return ConnectionType.Bluetooth;
                default:
                    // Ordinal, case-sensitive prefix check: "WLAN0" gives WLan, but "wlan0" falls
                    // through to Eth; a null name throws here.
                    if (nicName.StartsWith("WLAN", StringComparison.Ordinal))
                    {
                        return ConnectionType.WLan;
                    }

                    return ConnectionType.Eth;
            }
        }
    }
}
