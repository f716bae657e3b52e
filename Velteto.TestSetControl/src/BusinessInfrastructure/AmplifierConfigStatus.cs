using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Identifies the status of an amplifier configuration
    /// </summary>
    public enum AmplifierConfigStatus
    {
        /// <summary> Connection OK! </summary>
        [EnumMember(Value = "OK")]
        Ok = 0,
        /// <summary> Hard Ware Check Error! </summary>
        [EnumMember(Value = "HW_CHECK_ERROR")]
        HardwareCheckError
    }
}
