using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Hardware options of a test set.
    /// </summary>
    [Flags]
    public enum TestSetOptions : int
    {
        /// <summary>
        /// Flags enum: options combine bitwise, e.g. ELT1|LLO2 is 0x0005.
        /// </summary>
        None = 0x0000,
        ELT1 = 0x0001,
        EP1 = 0x0002,
        LLO2 = 0x0004,
    }
}
