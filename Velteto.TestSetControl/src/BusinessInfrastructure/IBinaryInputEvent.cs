/*
 * One binary input change: which input, when, and whether it closed.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public interface IBinaryInputEvent
    {
        IBinaryInput BinaryInput { get; }
        TimeSpan Timestamp { get; }
        bool IsClosed { get; }
    }
}
