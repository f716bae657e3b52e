/*
 * Parses address text: MAC addresses written with dashes or colons, and destinations that are
 * either an IP address with an optional port or a MAC address. It also lets an AsyncOperation post
 * a plain Action.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.Foundation
{
    /// <remarks>
    /// MAC address examples:
    ///   00-14-22-01-23-45
    ///   00:14:22:01:23:45
    /// </remarks>
    internal static class AddressHelper
    {

        public static PhysicalAddress ParsePhysicalAddress(string address)
        {
            // Colons become dashes and letters become upper case, so both example forms reach
            // PhysicalAddress.Parse as 00-14-22-01-23-45.
            return PhysicalAddress.Parse(address.Replace(':', '-').ToUpperInvariant());
        }

        /// <remarks>
        /// Addresses examples:
        ///   192.168.0.15:6003
        ///   00-14-22-01-23-45
        ///   00:14:22:01:23:45
        /// </remarks>
        public static (PhysicalAddress MacAddress, (IPAddress IP, int Port)? IpDestination) ParseDestinationAddress(string address)
        {
            var colonIndex = address.LastIndexOf(':');

            if (colonIndex >= 0 && address.Length + 1 > colonIndex && IPAddress.TryParse(address.Substring(0, colonIndex), out var ip))
            {
                // Port text that is not an integer yields -1, the same marker used when no port is
                // given.
                return int.TryParse(address.Substring(colonIndex + 1), out var port)
                    ? (null, (ip, port))
                    : (null, (ip, -1));
            }
            else
            {
                // If the text before the last colon is not an IP, the whole string is tried as an
                // IP, and only then parsed as a MAC address.
                if (IPAddress.TryParse(address, out var ip2))
                {
                    // Address is an IP address without port
                    return (null, (ip2, -1));
                }
                else
                {
                    // Address is MAC address
                    return (ParsePhysicalAddress(address), null);
                }
            }
        }
    }


    internal static class AsyncOperationExtensions
    {

        public static void Post(this AsyncOperation asyncOperation, Action action)
        {
            if (asyncOperation == null)
            {
                throw new ArgumentNullException(nameof(asyncOperation));
            }

            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            // The wrapper ignores the state argument, which is null here.
            asyncOperation.Post(state => { action(); }, null);
        }
    }
}
