/*
 * Event data pairing an int cookie with a TimeSpan; the constructor's time argument becomes
 * Timestamp.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class SignalEventOccurredEventArgs : EventArgs
    {
        public SignalEventOccurredEventArgs(int cookie, TimeSpan time)
        {
            Cookie = cookie;
            Timestamp = time;
        }

        public int Cookie { get; }
        public TimeSpan Timestamp { get; }
    }
}
