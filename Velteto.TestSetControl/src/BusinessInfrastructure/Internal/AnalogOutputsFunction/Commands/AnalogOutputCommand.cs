namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands {
    /// <summary>
    /// Represents a Command that change an AnalogOutput.
    /// </summary>
    internal class AnalogOutputCommand : Command {
    }
}
