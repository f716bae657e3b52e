/*
 * Sine form whose phase, frequency and step values each store the new value and queue a command on
 * every write; step writes reuse the same command types with Step set.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class SinusSignalForm : SignalForm, ISinusSignalForm
    {
        private double phase;
        private double phaseStep;
        private double frequency;
        private double frequencyStep;

        /// <summary>
        /// Frequency starts at 50 and phase at 0, and no command is queued for these defaults.
        /// </summary>
        public SinusSignalForm(Signal parent) : base(parent)
            => frequency = 50;

        public double Phase
        {
            get => phase;
            set
            {
                phase = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand { Phase = value, Signal = Parent });
            }
        }

        /// <summary>
        /// The step value is sent as the command's Phase with Step true, and the stored phase is
        /// left unchanged.
        /// </summary>
        public double PhaseStep
        {
            get => phaseStep;
            set
            {
                phaseStep = value;
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputPhaseChangeCommand { Signal = Parent, Phase = value, Step = true });
            }
        }

        public double Frequency
        {
            get => frequency;
            set
            {
                frequency = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputFrequencyChangeCommand { Frequency = value, Signal = Parent });
            }
        }

        public double FrequencyStep
        {
            get => frequencyStep;
            set
            {
                frequencyStep = value;
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputFrequencyChangeCommand { Signal = Parent, Frequency = value, Step = true });
            }
        }
    }
}
