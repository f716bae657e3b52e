/*
 * Event data whose only content is a TimeSpan timestamp for the output value change.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class OutputValueChangedEventArgs : EventArgs
    {
        public OutputValueChangedEventArgs(TimeSpan timestamp)
        {
            Timestamp = timestamp;
        }

        public TimeSpan Timestamp { get; }
    }
}
