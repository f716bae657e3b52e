/*
 * Describes the sampled values streams to publish and the streams seen when sniffing.
 * SampledValuesConfig owns a fixed list of SampledValuesStream objects. Each stream carries its
 * service address, grandmaster identity and a fixed list of data set items, while its scalar
 * settings stay writable. Input lists are copied into read-only collections, so changes to the
 * caller's list after construction are not seen, but the items themselves stay shared and mutable.
 * The sniffing classes at the end are immutable records that hold their lists as given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class SampledValuesConfig
    {
        public SampledValuesConfig(IReadOnlyList<SampledValuesStream> streams)
        {
            // A null list yields an empty collection rather than a null property, so Streams can
            // be enumerated without a null check.
            Streams = new ReadOnlyCollection<SampledValuesStream>(streams?.ToArray() ?? new SampledValuesStream[0]);
        }

        public IReadOnlyList<SampledValuesStream> Streams { get; }

        /// <summary>
        /// One instance shared by every caller; its list is empty and read-only, so it can't be
        /// changed through Streams.
        /// </summary>
        public static SampledValuesConfig Empty { get; } = new SampledValuesConfig(null);
    }

    public class SampledValuesStream
    {
        public int EthernetAdapter { get; set; } = 1;
        public ulong ConfigurationRevision { get; set; } = 1;
        /// <summary>
        /// Get-only but not immutable: each stream gets its own address object, and its MAC, IP,
        /// application id and inherited VLAN settings are set in place.
        /// </summary>
        public Iec61850ServiceAddress ServiceAddress { get; } = new Iec61850ServiceAddress();

        public SampledValuesStream(IReadOnlyList<SampledValuesDataSetItem> dataSetItems)
        {
            DataSetItems = new ReadOnlyCollection<SampledValuesDataSetItem>(dataSetItems?.ToArray() ?? new SampledValuesDataSetItem[0]);
            // Created once per stream and exposed without a setter, so identity options are
            // changed on this object, not replaced.
            GrandMasterIdentity = new GrandMasterIdentity();
        }

        public string SampledValueId { get; set; }
        public int SamplingRate { get; set; }
        public int? SampleRate { get; set; }
        public SampleMode? SampleMode { get; set; }
        public int AsduCount { get; set; }
        public bool UseSimulationFlag { get; set; }
        public int? SyncStatusSetting { get; set; }
        public GrandMasterIdentity GrandMasterIdentity { get; }
        public IReadOnlyList<SampledValuesDataSetItem> DataSetItems { get; }
    }

    public class SampledValuesDataSetItem
    {
        public double PrimarySecondaryRatio { get; set; } = 1.0;
        public double Factor { get; set; } = 1.0;
        public SampledValuesDataSetType Type { get; set; }
        public SampledValuesSourceType SourceType { get; set; }

        private int sourceVirtualGenerator = -1000;
        public int SourceVirtualGenerator
        {
            get => sourceVirtualGenerator;
            set
            {
                // Accepts -1999 through -1000 inclusive, and the default of -1000 sits at the top.
                // For example, -1500 is stored, while -999 or -2000 throws
                // ArgumentOutOfRangeException and keeps the old value.
                if (value < -1999 || value > -1000)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                sourceVirtualGenerator = value;
            }
        }

        private int sourceVirtualChannel = 1;
        public int SourceVirtualChannel
        {
            get => sourceVirtualChannel;
            set
            {
                // Only channels 1, 2 and 3 are accepted; 0 or 4 throws and the previous value
                // stays.
                if (value < 1 || value > 3)
                {
                    throw new System.ArgumentOutOfRangeException();
                }

                sourceVirtualChannel = value;
            }
        }

        public SampledValuesQuality Quality { get; set; }
    }

    public class GrandMasterIdentity
    {
        public bool UsesTestSetGrandMasterIdentity { get; set; } = false;
        public PhysicalAddress UserDefinedGrandMasterIdentity { get; set; } = null;

        /// <summary>
        /// True when either the test set's identity is requested or a user-defined address is
        /// present.
        /// </summary>
        internal bool IsUsed => UsesTestSetGrandMasterIdentity || UserDefinedGrandMasterIdentity != null;
        /// <summary>
        /// Returns null when the identity is unused. The test-set flag wins over a user address and
        /// yields the fixed token. Otherwise each byte becomes two uppercase hex digits joined by
        /// colons, so bytes 0x0A and 0xFF give "0A:FF".
        /// </summary>
        internal string ToValue() => IsUsed ? (!UsesTestSetGrandMasterIdentity ? string.Join(":", UserDefinedGrandMasterIdentity.GetAddressBytes().Select(x => x.ToString("X2", System.Globalization.CultureInfo.InvariantCulture))) : "TEST_SET_GM_ID") : null;
    }

    public sealed class SampledValuesSniffingInfo
    {
        public SampledValuesSniffingInfo(IReadOnlyList<SampledValuesSniffingStreamInfo> streams)
        {
            Streams = streams;
        }

        public IReadOnlyList<SampledValuesSniffingStreamInfo> Streams { get; }
    }

    public sealed class SampledValuesSniffingStreamInfo
    {
        public SampledValuesSniffingStreamInfo(int ethernetAdapter, string sampledValueId, int configurationRevision,
            PhysicalAddress destinationMacAddress, PhysicalAddress sourceMacAddress, int? virtualLanId, int? virtualLanPriority,
            int applicationId, bool simulated, int asduCount, int syncStatus, SampledValuesSniffingStreamStatistics statistics)
        {
            EthernetAdapter = ethernetAdapter;
            SampledValueId = sampledValueId;
            ConfigurationRevision = configurationRevision;
            DestinationMacAddress = destinationMacAddress;
            SourceMacAddress = sourceMacAddress;
            VirtualLanId = virtualLanId;
            VirtualLanPriority = virtualLanPriority;
            ApplicationId = applicationId;
            Simulated = simulated;
            AsduCount = asduCount;
            SyncStatus = syncStatus;
            Statistics = statistics;
        }

        public int EthernetAdapter { get; }
        public string SampledValueId { get; }
        public int ConfigurationRevision { get; }
        public PhysicalAddress DestinationMacAddress { get; }
        public PhysicalAddress SourceMacAddress { get; }
        public int? VirtualLanId { get; }
        public int? VirtualLanPriority { get; }
        public int ApplicationId { get; }
        public bool Simulated { get; }
        public int AsduCount { get; }
        public int SyncStatus { get; }
        public SampledValuesSniffingStreamStatistics Statistics { get; }
    }

    public sealed class SampledValuesSniffingStreamStatistics
    {
        public SampledValuesSniffingStreamStatistics(int? samplingRate, int? samplesMissed)
        {
            SamplingRate = samplingRate;
            SamplesMissed = samplesMissed;
        }

        public int? SamplingRate { get; }
        public int? SamplesMissed { get; }
    }
}
