/*
 * Converts between low-level output values and amplifier numbers 3, 4, 7 and 8 in both directions.
 * Each mapped value comes back unchanged; for example, LL79 gives 7 and 7 gives LL79 again.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal static class LowLevelOutputHelper
    {
        public static int ToAmplifierNumber(LowLevelOutput lowLevelOutput)
        {
            switch (lowLevelOutput)
            {
                case LowLevelOutput.LL13:
                    return 3;
                case LowLevelOutput.LL46:
                    return 4;
                case LowLevelOutput.LL79:
                    return 7;
                case LowLevelOutput.LL1012:
                    return 8;
                default:
                    // Any enum value outside the four cases, such as a cast integer, throws
                    // instead of returning a number.
                    throw new InvalidOperationException("LowLevelOutput Enum has invalid value!");
            }
        }

        public static LowLevelOutput? FromAmplifierNumber(int amplifierNumber)
        {
            switch (amplifierNumber)
            {
                case 3:
                    return LowLevelOutput.LL13;
                case 4:
                    return LowLevelOutput.LL46;
                case 7:
                    return LowLevelOutput.LL79;
                case 8:
                    return LowLevelOutput.LL1012;
                default:
                    // Any other number gives null rather than throwing, so a missing mapping shows
                    // up as a null result.
                    return null;
            }
        }
    }
}
