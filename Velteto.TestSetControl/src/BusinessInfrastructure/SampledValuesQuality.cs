/*
 * Quality flags for sampled values; each member has its own bit, from 0x0001 to 0x1000, so the
 * flags combine freely.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    [Flags]
    public enum SampledValuesQuality : int
    {
        None = 0x0000,
        /// <summary>
        /// For example, Invalid | Test gives 0x0801.
        /// </summary>
        Invalid = 0x0001,
        Questionable = 0x0002,
        Overflow = 0x0004,
        OutOfRange = 0x0008,
        BadReference = 0x0010,
        Oscillatory = 0x0020,
        Failure = 0x0040,
        OldData = 0x0080,
        Inconsistent = 0x0100,
        Inaccurate = 0x0200,
        Substituted = 0x0400,
        Test = 0x0800,
        OperatorBlocked = 0x1000,
    }
}
