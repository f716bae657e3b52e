/*
 * Turns a sample period and a start time into the frequency and phase commands for a transient
 * user signal.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class TransientUserSignalForm : UserSignalForm, ITransientUserSignalForm
    {
        private double samplingRate;
        private double startAt;

        /// <summary>
        /// samplingRate holds the time between samples, because its setter sends the reciprocal as
        /// frequency: 200e-6 would give 5000.
        /// </summary>
        public TransientUserSignalForm(Signal parent) : base(parent) => samplingRate = 200e-6;

        public double SamplingRate
        {
            get => samplingRate;
            set
            {
                samplingRate = value;
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputFrequencyChangeCommand { Frequency = 1 / samplingRate, Signal = Parent });
            }
        }

        /// <summary>
        /// StartAt becomes a phase within one pass of the samples, so set SampleValues and
        /// SamplingRate first. Example: 1000 samples at 200e-6 last 0.2, and StartAt 0.05 gives 360
        /// × 0.05 / 0.2 = 90. With no samples the duration is 0 and the phase is NaN.
        /// </summary>
        public double StartAt
        {
            get => startAt;
            set
            {
                startAt = value;
                var duration = SampleValues.Count * samplingRate;
                var phase = (360.0 * (startAt % duration)) / duration;
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand{ Phase = phase, Signal = Parent });
            }
        }
    }
}
