/*
 * Event data that carries a list of binary input events, stored exactly as passed, with no copy
 * and no null check.
 */
using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class BinaryInputsChangedEventArgs : EventArgs
    {
        public BinaryInputsChangedEventArgs(IReadOnlyList<IBinaryInputEvent> binaryInputEvents)
        {
            this.BinaryInputEvents = binaryInputEvents;
        }

        public IReadOnlyList<IBinaryInputEvent> BinaryInputEvents { get; }
    }
}
