/*
 * Result of sniffing for PTP traffic, nested three levels deep. The info lists networks, each
 * network is identified by Ethernet adapter and domain and has a status, and each network lists
 * the masters seen on it. Every class is immutable after construction, but the lists are stored as
 * passed, not copied, so changing a kept list changes what these objects expose.
 */
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public sealed class PtpSniffingInfo
    {
        public PtpSniffingInfo(IReadOnlyList<PtpSniffingNetwork> networks)
        {
            Networks = networks;
        }

        public IReadOnlyList<PtpSniffingNetwork> Networks { get; }
    }

    public sealed class PtpSniffingNetwork
    {
        public PtpSniffingNetwork(int ethernetAdapter, int domain, PtpSniffingNetworkStatus status, IReadOnlyList<PtpSniffingMaster> masters)
        {
            EthernetAdapter = ethernetAdapter;
            Domain = domain;
            Status = status;
            Masters = masters;
        }

        public int EthernetAdapter { get; }
        public int Domain { get; }
        public PtpSniffingNetworkStatus Status { get; }
        public IReadOnlyList<PtpSniffingMaster> Masters { get; }
    }

    public sealed class PtpSniffingMaster
    {
        public PtpSniffingMaster(int profileGrandmasterId, int profileVersion, bool utcOffsetValid,
            int utcOffset, string accuracy, bool isActive, int? virtualLanId, int? virtualLanPriority)
        {
            ProfileGrandmasterId = profileGrandmasterId;
            ProfileVersion = profileVersion;
            UtcOffsetValid = utcOffsetValid;
            UtcOffset = utcOffset;
            Accuracy = accuracy;
            IsActive = isActive;
            VirtualLanId = virtualLanId;
            VirtualLanPriority = virtualLanPriority;
        }

        public int ProfileGrandmasterId { get; }
        public int ProfileVersion { get; }
        public bool UtcOffsetValid { get; }
        public int UtcOffset { get; }
        /// <summary>
        /// Kept as a string here, unlike the PtpClockAccuracy enum used by PtpConfig, so it isn't
        /// limited to that enum's values.
        /// </summary>
        public string Accuracy { get; }
        public bool IsActive { get; }
        public int? VirtualLanId { get; }
        public int? VirtualLanPriority { get; }
    }
}
