/*
 * Immutable status of one monitored GOOSE control block on an Ethernet adapter, addressed by
 * either a MAC or an IP address, with four flags for what the monitor observed.
 */
using System;
using System.Net;
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public sealed class GooseMonitoringStatusInfo
    {
        public GooseMonitoringStatusInfo(int ethernetAdapter, string controlBlockReference, PhysicalAddress macAddress, IPAddress ipAddress,
            bool gooseSeen, bool parsingError, bool timeToLiveExpired, bool outOfSequence)
        {
            // Exactly one address must be given. Both null or both set throws ArgumentException,
            // so every instance is MAC-only or IP-only and consumers can test which one is
            // non-null.
            if ((macAddress == null && ipAddress == null) || (macAddress != null && ipAddress != null))
            {
                throw new ArgumentException("Invalid address. Either macAddress or ipAddress must be set");
            }

            EthernetAdapter = ethernetAdapter;
            ControlBlockReference = controlBlockReference;
            MacAddress = macAddress;
            IPAddress = ipAddress;
            GooseSeen = gooseSeen;
            ParsingError = parsingError;
            TimeToLiveExpired = timeToLiveExpired;
            OutOfSequence = outOfSequence;
        }

        public int EthernetAdapter { get; }
        public string ControlBlockReference { get; }
        public PhysicalAddress MacAddress { get; }
        public IPAddress IPAddress { get; }
        public bool GooseSeen { get; }
        public bool ParsingError { get; }
        public bool TimeToLiveExpired { get; }
        public bool OutOfSequence { get; }
    }
}
