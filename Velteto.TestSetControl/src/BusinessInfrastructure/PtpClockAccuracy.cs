/*
 * PTP clock accuracy classes ordered from tightest to loosest bound, with Unknown last; the
 * EnumMember values set the serialized upper-case strings.
 */
using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum PtpClockAccuracy : int
    {
        [EnumMember(Value = "WITHIN_25_NS")] Within_25_NS = 0,
        [EnumMember(Value = "WITHIN_100_NS")] Within_100_NS = 1,
        [EnumMember(Value = "WITHIN_250_NS")] Within_250_NS = 2,
        [EnumMember(Value = "WITHIN_1_US")] Within_1_US = 3,
        /// <summary>
        /// The serialized text spells 2.5 as 2p5, so WITHIN_2p5_US stands for within 2.5
        /// microseconds.
        /// </summary>
        [EnumMember(Value = "WITHIN_2p5_US")] Within_2p5_US = 4,
        [EnumMember(Value = "WITHIN_10_US")] Within_10_US = 5,
        [EnumMember(Value = "WITHIN_25_US")] Within_25_US = 6,
        [EnumMember(Value = "WITHIN_100_US")] Within_100_US = 7,
        [EnumMember(Value = "WITHIN_250_US")] Within_250_US = 8,
        [EnumMember(Value = "WITHIN_1_MS")] Within_1_MS = 9,
        [EnumMember(Value = "WITHIN_2p5_MS")] Within_2p5_MS = 10,
        [EnumMember(Value = "WITHIN_10_MS")] Within_10_MS = 11,
        [EnumMember(Value = "WITHIN_25_MS")] Within_25_MS = 12,
        [EnumMember(Value = "WITHIN_100_MS")] Within_100_MS = 13,
        [EnumMember(Value = "WITHIN_250_MS")] Within_250_MS = 14,
        [EnumMember(Value = "WITHIN_1_S")] Within_1_S = 15,
        [EnumMember(Value = "WITHIN_10_S")] Within_10_S = 16,
        /// <summary>
        /// Greater_10_S is the only open-ended class; every other member gives an upper bound.
        /// </summary>
        [EnumMember(Value = "GREATER_10_S")] Greater_10_S = 17,
        /// <summary>
        /// Unknown has value 18, after Greater_10_S, so a numeric comparison ranks it after every
        /// bounded class.
        /// </summary>
        [EnumMember(Value = "UNKNOWN")] Unknown = 18,
    }
}
