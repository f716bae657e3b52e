/*
 * Holds IP settings: a static-address flag plus address, subnet mask and gateway, with property
 * writes routed through the inherited SetProperty.
 */
using System.Net;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class IPConfiguration : Freezable
    {
        private bool isStaticIPAddress = false;
        private IPAddress ipAddress = null;
        private IPAddress subnetMask = null;
        private IPAddress gatewayAddress = null;

        public IPConfiguration()
        {
        }

        /// <summary>
        /// Each string is parsed only when it is non-empty, so null or an empty string leaves that
        /// address null. A malformed string makes IPAddress.Parse throw FormatException, and no
        /// object is created.
        /// </summary>
        public IPConfiguration(bool isStaticIPAddress, string ipAddress, string subnetMask, string gatewayAddress)
        {
            this.isStaticIPAddress = isStaticIPAddress;
            if (!string.IsNullOrEmpty(ipAddress))
            {
                this.ipAddress = IPAddress.Parse(ipAddress);
            }

            if (!string.IsNullOrEmpty(subnetMask))
            {
                this.subnetMask = IPAddress.Parse(subnetMask);
            }

            if (!string.IsNullOrEmpty(gatewayAddress))
            {
                this.gatewayAddress = IPAddress.Parse(gatewayAddress);
            }
        }

        public bool IsStaticIPAddress
        {
            get => isStaticIPAddress;
            set => SetProperty(ref isStaticIPAddress, value);
        }

        public IPAddress IPAddress
        {
            get => ipAddress;
            set => SetProperty(ref ipAddress, value);
        }

        public IPAddress IPSubnetMask
        {
            get => subnetMask;
            set => SetProperty(ref subnetMask, value);
        }

        public IPAddress IPGatewayAddress
        {
            get => gatewayAddress;
            set => SetProperty(ref gatewayAddress, value);
        }

        /// <summary>
        /// Writes the private fields directly, bypassing SetProperty. The copy shares the same
        /// IPAddress instances with the original rather than copying them.
        /// </summary>
        public IPConfiguration Clone() => new IPConfiguration
        {
            isStaticIPAddress = isStaticIPAddress,
            ipAddress = ipAddress,
            subnetMask = subnetMask,
            gatewayAddress = gatewayAddress
        };
    }
}
