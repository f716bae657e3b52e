/*
 * Event arguments that carry one notification message object, set at construction and read-only
 * after that.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class EngineNotificationReceivedEventArgs : EventArgs
    {
        public object Message { get; }

        public EngineNotificationReceivedEventArgs(object message)
        {
            Message = message;
        }
    }
}
