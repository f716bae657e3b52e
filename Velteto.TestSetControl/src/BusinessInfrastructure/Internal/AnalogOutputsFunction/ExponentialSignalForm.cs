/*
 * A signal form with a time constant Tau. Each assignment queues a command that carries the value
 * in seconds.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal class ExponentialSignalForm : SignalForm, IExponentialSignalForm
    {
        public ExponentialSignalForm(Signal parent) : base(parent)
        {
        }

        public TimeSpan Tau
        {
            get => tau;
            set
            {
                tau = value;
                // Converted with TotalSeconds, so 20 ms goes into the period time field as 0.02.
                Parent.CommandExecution.AddCommand(new AnalogOutputPeriodeTimeChangeCommand { PeriodeTime = value.TotalSeconds, Signal = Parent });
            }
        }

        private TimeSpan tau;
    }
}
