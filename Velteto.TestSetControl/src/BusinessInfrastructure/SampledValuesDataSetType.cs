/*
 * Data set encodings serialized as scaledInt32_1mA and scaledInt32_10mV, with values 0 and 1.
 */
using System.Runtime.Serialization;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public enum SampledValuesDataSetType : int
    {
        [EnumMember(Value = "scaledInt32_1mA")] ScaledInt32_1mA = 0,
        [EnumMember(Value = "scaledInt32_10mV")] ScaledInt32_10mV = 1,
    }
}
