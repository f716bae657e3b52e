using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Class which defines a Failure
    /// </summary>
    public sealed class GooseFailure
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="gooseControlBlockReference">IED gooseControlBlockReference</param>
        /// <param name="macAddress">mac address</param>
        /// <param name="ipAddress">IP address e.g (192.168.100.10) </param>
        /// <param name="ethernetAdapter">Ethernet Adapter number</param>
        public GooseFailure(string gooseControlBlockReference, PhysicalAddress macAddress, IPAddress ipAddress, int ethernetAdapter)
        {
            // Exactly one of the two addresses must be given. Supplying both or neither throws.
            if (macAddress == null ^ ipAddress == null)
            {
                GooseControlBlockReference = gooseControlBlockReference;
                MacAddress = macAddress;
                IPAddress = ipAddress;
                EthernetAdapter = ethernetAdapter;
            }
            else
            {
                // The other arguments are not checked.
                throw new ArgumentException("Invalid address. Either macAddress or ipAddress must be set");
            }
        }

        /// <summary>
        /// Gets the go cb refrenece.
        /// </summary>
        public string GooseControlBlockReference { get; }

        /// <summary>
        /// Gets the mac address.
        /// </summary>
        public PhysicalAddress MacAddress { get; }

        /// <summary>
        /// Gets the ip address.
        /// </summary>
        public IPAddress IPAddress { get; }

        /// <summary>
        /// Gets the Ethernet Adapter number.
        /// </summary>
        public int EthernetAdapter { get; }
    }
}
