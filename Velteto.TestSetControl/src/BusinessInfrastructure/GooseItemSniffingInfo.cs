/*
 * Read-only snapshot of one GOOSE stream seen while sniffing an Ethernet adapter;
 * GooseSniffingInfo.Gooses collects these. All values come straight from the constructor with no
 * validation, so null MAC addresses or a negative adapter number are kept as passed.
 */
using System;
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public sealed class GooseItemSniffingInfo
    {
        public GooseItemSniffingInfo(int ethernetAdapter, string gooseId, string controlBlockReference, bool simulated, int applicationId,
            PhysicalAddress destinationMacAddress, PhysicalAddress sourceMacAddress, int? virtualLanId, int? virtualLanPriority)
        {
            EthernetAdapter = ethernetAdapter;
            GooseId = gooseId;
            ControlBlockReference = controlBlockReference;
            Simulated = simulated;
            ApplicationId = applicationId;
            DestinationMacAddress = destinationMacAddress;
            SourceMacAddress = sourceMacAddress;
            VirtualLanId = virtualLanId;
            VirtualLanPriority = virtualLanPriority;
        }

        public int EthernetAdapter { get; }
        public string GooseId { get; }
        public string ControlBlockReference { get; }
        public bool Simulated { get; }
        public int ApplicationId { get; }
        public PhysicalAddress DestinationMacAddress { get; }
        public PhysicalAddress SourceMacAddress { get; }
        /// <summary>
        /// These are nullable, unlike ApplicationId, so a missing VLAN id or priority can be
        /// expressed. The two fields are independent and neither is checked against the other.
        /// </summary>
        public int? VirtualLanId { get; }
        public int? VirtualLanPriority { get; }
    }
}
