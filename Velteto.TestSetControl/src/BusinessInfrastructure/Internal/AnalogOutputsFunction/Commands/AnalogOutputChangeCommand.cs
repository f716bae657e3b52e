using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands {
    /// <summary>
    /// A Command base class that used for all change commands
    /// </summary>
    internal class AnalogOutputChangeCommand : AnalogOutputCommand {
        /// <summary>
        /// Value representing the Signal.
        /// </summary>
        public Signal Signal { get; set; }

        /// <summary>
        /// Boolean value to indicate that if a step command should be sent.
        /// </summary>
        public bool Step { get; set; }
    }
}
