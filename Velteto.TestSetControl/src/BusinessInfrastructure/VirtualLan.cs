using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Indicates if an Ethernet interface is used, and also which priority it should use. Determines if the test set will use VLAN for communications.
    /// </summary>
    public class VirtualLan
    {
        /// <summary>
        /// ID number of the VLAN. The IEEE 802.1Q standard defines ID in decimal notation between 0-4095.
        /// </summary>
        public UInt64 VirtualLanId { get; set; }

        /// <summary>
        /// 0 is lowest priority and 7 is the highest priority. The VLAN will use this priority.
        /// Priority level 0 indicates that this VLAN should be treated as information data.
        /// All other VLAN priority levels indicates which which traffic type this VLAN should be treated as. 
        /// (Defaults to 4).
        ///   0: Information Data
        ///   1: Background Data
        ///   2: Work Data
        ///   3: No Priority
        ///   4: Non Real-time Interactive
        ///   5: Real Time Interactive
        ///   6: Control Data (Guaranteed timed delivery)
        ///   7: Network Control Data (Not specified by this standard)
        /// </summary>
        public UInt64 VirtualLanPriority { get; set; } = 4;
    }
}
