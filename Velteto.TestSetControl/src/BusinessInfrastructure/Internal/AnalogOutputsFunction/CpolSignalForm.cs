/*
 * A signal form with a phase and an optional phase index. Phase and amplitude changes become
 * commands on the parent signal's queue.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;
using System.Numerics;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class CpolSignalForm : SignalForm, ICpolSignalForm
    {
        public CpolSignalForm(Signal parent, int? phaseIndex) : base(parent)
        {
            // Null is accepted; otherwise only 1, 2 or 3 pass, so 0 or 4 throw.
            if (phaseIndex.HasValue)
            {
                if (phaseIndex < 1 || phaseIndex > 3)
                    throw new ArgumentOutOfRangeException(nameof(phaseIndex), "The CPOL phaseIndex must be Null or 1, 2, or 3");
            }
            PhaseIndex = phaseIndex;
        }

        public double Phase
        {
            get => phase;
            set
            {
                phase = value;
                // The phase is queued exactly as assigned, without scaling.
                Parent.CommandExecution.AddCommand(new AnalogOutputPhaseChangeCommand { Phase = value, Signal = Parent });
            }
        }

        public int? PhaseIndex { get; }
        private double phase;

        protected override void OnAmplitudeSet()
        {
            // The queued amplitude is the assigned value divided by 1.0394; for example, 10.394 is
            // sent as 10.
            Parent.CommandExecution.AddCommand(new AnalogOutputAmplitudeChangeCommand { Signal = Parent, Amplitude = Amplitude / 1.0394 });
        }
    }
}
