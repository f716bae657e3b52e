namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Contains all configuration details that can be set via <see cref="IAnalogOutputs.Configure"/>.
    /// </summary>
    /// <remarks>
    /// For default values of a property, please read the documentation of that property.
    /// </remarks>
    public class AnalogOutputsConfiguration : Freezable
    {
        private double minimumOverloadDetectionTime;
        private double? nominalFrequency;
        private bool useCalibrationNominalFrequency;

        /// <summary>
        /// Starts at 0.01 s (10 ms), matching the device's initial value.
        /// </summary>
        public AnalogOutputsConfiguration()
        {
            this.minimumOverloadDetectionTime = 0.01;
        }

        /// <summary>
        /// Defines a time interval in seconds. Overload conditions that last shorter than
        /// <see cref="MinimumOverloadDetectionTime"/> are ignored when it is detected.
        /// </summary>
        /// <remarks>
        /// If no value or null is specified, the previously set value remains unchanged (on device side).
        /// If the device is not rebooted, the default initial value is 10 ms. (Legacy behavior: 150 ms)
        /// </remarks>
        public double MinimumOverloadDetectionTime
        {
            get { return this.minimumOverloadDetectionTime; }
            // SetProperty is the Freezable setter.
            set { SetProperty(ref this.minimumOverloadDetectionTime, value); }
        }
        
        /// <summary>
        /// Defines the nominal frequency of all analog outputs.
        /// </summary>
        /// <remarks>
        /// Amplifiers with fixed nominal frequency (see <see cref="IAmplifier.FixedNominalFrequency"/>) are always nominal at 50Hz or 60Hz
        /// as specified in <see cref="IAmplifier.NominalFrequencies"/>.
        /// </remarks>
        /// <remarks>
        /// Variable frequency amplifiers limit the maximum range of <see cref="Signal.Frequency"/> to the range of <see cref="IAmplifier.NominalFrequencies"/>.
        /// </remarks>
        /// <remarks>
        /// Value is measured in Hertz (Hz).
        /// If no value or null is specified, the previously set value remains unchanged (on device side).
        /// If the device is not rebooted, the default initial value is 50 Hz.
        /// </remarks>
        public double? NominalFrequency
        {
            get { return this.nominalFrequency; }
            // Null is a valid value here and is kept separate from any given frequency.
            set { SetProperty(ref this.nominalFrequency, value); }
        }

        /// <summary>
        /// Defines whether calibration parameters of all used amplifiers should override the related values in <see cref="NominalFrequency"/>.
        /// </summary>
        /// <remarks>
        /// Calibration nominal frequency of an amplifier can be obtained via <see cref="CalibrationResult.NominalFrequency"/>,
        /// which is itself accessible via <see cref="IAmplifier.CalibrationResult"/>.
        /// If no value or null is specified, the previously set value remains unchanged (on device side).
        /// If the device is not rebooted, the default initial value is false.
        /// </remarks>
        public bool UseCalibrationNominalFrequency
        {
            get { return this.useCalibrationNominalFrequency; }
            set { SetProperty(ref this.useCalibrationNominalFrequency, value); }
        }
    }
}
