namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands {
    /// <summary>
    /// A Command base class that used for all amplitude commands
    /// </summary>
    internal class AnalogOutputAmplitudeChangeCommand : AnalogOutputChangeCommand {
        /// <summary>
        /// Value representing the amplitude.
        /// </summary>
        public double Amplitude { get; set; }
    }
}
