/*
 * Adds a settable MAC address, IP address and application id to the virtual LAN settings inherited
 * from VirtualLan.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class Iec61850ServiceAddress : VirtualLan
    {
        public PhysicalAddress MacAddress { get; set; }
        public IPAddress IPAddress { get; set; }
        public ulong ApplicationId { get; set; }
    }
}
