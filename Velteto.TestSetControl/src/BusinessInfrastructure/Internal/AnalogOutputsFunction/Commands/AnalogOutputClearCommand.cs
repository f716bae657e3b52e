namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands {
    /// <summary>
    /// A Command class that clears all SingleSignals.
    /// </summary>
    internal class AnalogOutputClearCommand : AnalogOutputCommand {
    }
}
