/*
 * A basic trigger bound to a single channel.
 */
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Utils;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class OverloadTrigger : BasicTrigger
    {
        public OverloadTrigger(IChannel channel)
        {
            // The cast throws InvalidCastException for any IChannel that is not the internal
            // AnalogOutputsFunction.Channel type, while null passes through.
            Channel = (Internal.AnalogOutputsFunction.Channel)channel;
        }

        public IChannel Channel { get; set; }
    }
}
