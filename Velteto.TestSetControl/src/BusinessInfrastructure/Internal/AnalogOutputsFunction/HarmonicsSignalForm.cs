/*
 * A periodic signal form with frequency, phase, their step variants and a list of harmonics. Each
 * setter stores its value and queues a command on the parent signal's queue. The step setters send
 * the same command types as the absolute setters with Step set, and they keep their own stored
 * values.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class HarmonicsSignalForm : SignalForm, IHarmonicsSignalForm
    {
        public HarmonicsSignalForm(Signal parent) : base(parent)
        {
        }

        public double PhaseStep
        {
            get => phaseStep;
            set
            {
                phaseStep = value;
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand { Phase = value, Signal = Parent, Step = true });
            }
        }

        public double FrequencyStep
        {
            get => frequencyStep;
            set
            {
                frequencyStep = value;
                // Stored apart from frequency, so setting a step leaves the Frequency getter
                // unchanged.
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

        public IReadOnlyList<HarmonicInfo> HarmonicInfos
        {
            get => harmonicInfos;
            set
            {
                harmonicInfos = value;
                // Carries the frequency stored at this moment, so Frequency should be assigned
                // before HarmonicInfos. A later Frequency change queues only a frequency command,
                // not the harmonics again.
                Parent.CommandExecution.AddCommand(new AnalogOutputHarmonicChangeCommand { HarmonicInfos = value, Frequency = frequency, Signal = Parent });
            }
        }

        private double phase;
        private double phaseStep;
        private double frequency;
        private double frequencyStep;
        /// <summary>
        /// Starts as an empty array, so the getter returns an empty list before any assignment.
        /// </summary>
        private IReadOnlyList<HarmonicInfo> harmonicInfos = System.Array.Empty<HarmonicInfo>();
    }
}
