using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Basic information of the GOOSE.
    /// </summary>
    public class GooseInfo : BasicGooseInfo
    {
        /// <summary>Gets or sets the configuration revision.</summary>
        public ulong ConfigurationRevision { get; set; } = 1;

        /// <summary>Gets or sets the minimum transmission time.</summary>
        public ulong MinTime { get; set; } = 8;

        /// <summary>Gets or sets the maximum transmission time.</summary>
        public ulong MaxTime { get; set; } = 4096;

        /// <summary>Gets or sets the transmission time multiplier.</summary>
        public uint Multiplier { get; set; } = 2;
    }

    /// <summary>
    /// Basic information of the GOOSE.
    /// </summary>
    public class BasicGooseInfo
    {
        /// <summary>
        /// Gets or sets the Ethernet adapter.
        /// </summary>
        public int EthernetAdapter { get; set; } = 1;

        /// <summary>Gets the destination address.</summary>
        public Iec61850ServiceAddress DestinationAddress { get; } = new Iec61850ServiceAddress();

        /// <summary>Gets or sets the go control block reference.</summary>
        public string? GooseControlBlockReference { get; set; }

        /// <summary>Gets or sets the GOOSE Identifier</summary>
        public string? GooseId { get; set; }

        /// <summary>Gets or sets the data set reference.</summary>
        public string? DataSetReference { get; set; }

        /// <summary>
        /// Validates the GooseInfo.
        /// </summary>
        internal virtual void Validate()
        {
        }
    }

    /// <summary>
    /// Represents the goose monitoring event
    /// </summary>
    public sealed class GooseMonitoringInfo
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="eventType">Event type</param>
        /// <param name="gooseStatus">Goose status</param>
        public GooseMonitoringInfo(GooseMonitoringEventType eventType, IReadOnlyList<GooseMonitoringStatusInfo> gooseStatus)
        {
            // The status list is stored as passed, with no null check.
            EventType = eventType;
            GooseStatus = gooseStatus;
        }

        /// <summary>
        /// Gets event type
        /// </summary>
        public GooseMonitoringEventType EventType { get; }

        /// <summary>
        /// Gets goose status
        /// </summary>
        public IReadOnlyList<GooseMonitoringStatusInfo> GooseStatus { get; }
    }
}
