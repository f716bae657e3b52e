/*
 * A trigger on one of two counters, chosen by index 0 or 1, with a flag for the zero condition.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class CounterTrigger : BasicTrigger
    {
        public CounterTrigger(int index, bool isZero)
        {
            // Any other index throws ArgumentException before either property is set.
            if (index != 0 && index != 1)
            {
                throw new ArgumentException("The counter index can be 0 or 1.", nameof(index));
            }

            Index = index;
            IsZero = isZero;
        }

        public bool IsZero { get; }

        public int Index { get; }
    }
}
