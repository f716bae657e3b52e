/*
 * Converts seconds to a TimeSpan in 100 ns ticks, truncating: 1.5 s gives 15,000,000 ticks.
 */
using System;

namespace Velteto.TestSetControl.Foundation
{
    internal static class TimeSpanHelper
    {

        public static TimeSpan FromSeconds(double seconds)
        {
            return new TimeSpan((long)(seconds * 10000000.0));
        }
    }
}
