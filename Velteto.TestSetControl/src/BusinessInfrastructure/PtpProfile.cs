/*
 * PTP profiles; PowerSystemV1 serializes as POWER_SYSTEMS_V1, so the wire name uses the plural.
 */
using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum PtpProfile : int
    {
        [EnumMember(Value = "POWER_SYSTEMS_V1")] PowerSystemV1 = 0,
        [EnumMember(Value = "POWER_SYSTEMS_V2")] PowerSystemV2 = 1,
        [EnumMember(Value = "POWER_UTILITY")] PowerUtility = 2,
    }
}
