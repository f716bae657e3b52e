/*
 * PTP settings: clock design, profile, domain and the ports taking part. Each port is an Ethernet
 * adapter with an optional virtual LAN.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class PtpConfig
    {
        public PtpConfig(PtpClockDesign clockDesign, PtpProfile profile, IReadOnlyList<PtpPort> ports, uint domain)
        {
            ClockDesign = clockDesign;
            Profile = profile;
            // Copies the list into an array, so later changes to the caller's list don't show
            // here. A null list becomes an empty one.
            Ports = new ReadOnlyCollection<PtpPort>(ports?.ToArray() ?? new PtpPort[0]);
            Domain = domain;
        }

        public PtpClockDesign ClockDesign { get; }
        public PtpProfile Profile { get; }
        public IReadOnlyList<PtpPort> Ports { get; }
        public uint Domain { get; }
        public uint? Priority1 { get; set; }
        public PtpClockAccuracy? ClockAccuracy { get; set; }
        public PtpClockAccuracy? MaxGrandmasterTimeInaccuracy { get; set; }
    }

    public class PtpPort
    {
        public PtpPort(int ethernetAdapter)
        {
            EthernetAdapter = ethernetAdapter;
        }

        public int EthernetAdapter { get; }
        public VirtualLan VirtualLan { get; set; }
    }
}
