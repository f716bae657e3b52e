/*
 * Immutable record of one reported input change: which input changed, the timestamp passed in with
 * the change, and whether the input is closed afterwards.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    internal class BinaryInputEvent : IBinaryInputEvent
    {
        public BinaryInputEvent(IBinaryInput binaryInput, TimeSpan timestamp, bool isClosed)
        {
            this.BinaryInput = binaryInput;
            this.Timestamp = timestamp;
            this.IsClosed = isClosed;
        }

        public IBinaryInput BinaryInput { get; }

        public TimeSpan Timestamp { get; }

        public bool IsClosed { get; }
    }
}
