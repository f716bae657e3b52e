/*
 * Two clock designs, serialized as SLAVE_ONLY and ORDINARY.
 */
using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum PtpClockDesign : int
    {
        [EnumMember(Value = "SLAVE_ONLY")] SlaveOnly = 0,
        [EnumMember(Value = "ORDINARY")] Ordinary = 1,
    }
}
