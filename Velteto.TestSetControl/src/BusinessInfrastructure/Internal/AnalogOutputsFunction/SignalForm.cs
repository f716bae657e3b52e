/*
 * Base for waveform forms: it stores amplitude values and queues an amplitude command for each
 * write through the parent signal. Amplitude writes go through the virtual OnAmplitudeSet, which a
 * subclass can override to send another command or to reject the write.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal abstract class SignalForm : ISignalForm
    {
        private double amplitude;
        private double amplitudeStep;

        protected SignalForm(Signal parent) => Parent = parent;

        internal Signal Parent { get; }

        public double Amplitude
        {
            get => amplitude;
            // The field is updated before OnAmplitudeSet runs, so it keeps the new value even when
            // an override throws.
            set
            {
                amplitude = value;
                OnAmplitudeSet();
            }
        }

        public double AmplitudeStep
        {
            get => amplitudeStep;
            set
            {
                amplitudeStep = value;
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputAmplitudeChangeCommand { Signal = Parent, Amplitude = value, Step = true });
            }
        }

        protected virtual void OnAmplitudeSet()
            => Parent.CommandExecution.AddCommand(new AnalogOutputAmplitudeChangeCommand
                { Signal = Parent, Amplitude = Amplitude });
    }
}
