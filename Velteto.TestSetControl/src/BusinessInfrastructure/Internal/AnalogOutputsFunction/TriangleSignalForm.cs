/*
 * Triangle form: every write to phase, frequency, their steps or the duty cycle stores the value
 * and queues one matching command on the parent signal's CommandExecution.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class TriangleSignalForm : SignalForm, ITriangleSignalForm
    {
        private double phase;
        private double phaseStep;
        private double frequency;
        private double frequencyStep;
        private double dutyCycle;

        /// <summary>
        /// Every field, frequency included, starts at 0, and construction queues no command, unlike
        /// the sinus form's default of 50.
        /// </summary>
        public TriangleSignalForm(Signal parent) : base(parent) { }

        /// <summary>
        /// Step values travel in the same command types as absolute values, marked with Step; they
        /// leave the stored phase and frequency unchanged.
        /// </summary>
        public double PhaseStep
        {
            get => phaseStep;
            set
            {
                phaseStep = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand
                    { Phase = value, Signal = Parent, Step = true });
            }
        }

        public double FrequencyStep
        {
            get => frequencyStep;
            set
            {
                frequencyStep = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputFrequencyChangeCommand
                    { Frequency = value, Signal = Parent, Step = true });
            }
        }

        public double Frequency
        {
            get => frequency;
            set
            {
                frequency = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputFrequencyChangeCommand
                    { Frequency = value, Signal = Parent });
            }
        }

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
        /// The duty cycle uses a triangle-specific command, separate from the one the square form
        /// sends.
        /// </summary>
        public double DutyCycle
        {
            get => dutyCycle;
            set
            {
                dutyCycle = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputTriangleChangeCommand
                    { DutyCycle = value, Signal = Parent });
            }
        }
    }
}
