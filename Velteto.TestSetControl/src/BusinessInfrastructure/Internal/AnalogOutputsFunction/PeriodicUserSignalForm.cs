/*
 * A user-defined periodic signal form that adds frequency, phase and their step variants to
 * UserSignalForm. Each setter stores its value and queues a command on the parent signal's queue.
 * The step setters send the same command types with the step flag set.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class PeriodicUserSignalForm : UserSignalForm, IPeriodicUserSignalForm
    {
        public PeriodicUserSignalForm(Signal parent) : base(parent)
        {
            // Assigned through the field, so construction queues no command and the getter reports
            // 50.0 until Frequency is assigned.
            frequency = 50.0;
        }

        public double PhaseStep
        {
            get => phaseStep;
            set
            {
                phaseStep = value;
                // Queued on every assignment, repeated values included; the stored step leaves the
                // Phase getter unchanged.
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand { Phase = value, Signal = Parent, Step = true });
            }
        }

        public double FrequencyStep
        {
            get => frequencyStep;
            set
            {
                frequencyStep = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputFrequencyChangeCommand { Frequency = value, Signal = Parent, Step = true });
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

        public double Phase
        {
            get => phase;
            set
            {
                phase = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand { Phase = value, Signal = Parent });
            }
        }

        private double phase;
        private double phaseStep;
        private double frequency;
        private double frequencyStep;
    }
}
