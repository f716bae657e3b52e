/*
 * Base for sample-driven forms. Setting SampleValues queues the samples plus two amplitude
 * commands derived from their peak, while direct Amplitude writes are rejected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    internal abstract class UserSignalForm : SignalForm
    {
        private IReadOnlyList<double> sampleValues = Array.Empty<double>();

        protected UserSignalForm(Signal parent) : base(parent) { }

        public IReadOnlyList<double> SampleValues
        {
            get => sampleValues;
            set
            {
                sampleValues = value;
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputUserSignalSampleValuesCommand(Parent, this, value));
                // The peak is the larger absolute extreme, floored at 0.001: samples -3 and 1.5
                // give 3, and all zeros give 0.001. An empty list makes Min throw after the field
                // and the sample command are already set.
                var amplitude = Math.Max(GetMaxAmplitude(value), 0.001);
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputAmplitudeChangeCommand
                        { Signal = Parent, Amplitude = amplitude });
                Parent.CommandExecution.AddCommand(
                    new AnalogOutputUserSignalAmplitudeCommand(Parent, this)
                        { Amplitude = amplitude });
            }
        }

        /// <summary>
        /// Throws after the base setter has already stored the value in the amplitude field.
        /// </summary>
        protected override void OnAmplitudeSet()
            => throw new NotSupportedException("Setting the Amplitude property is not supported for" +
                                               " user signals.");

        private static double GetMaxAmplitude(IReadOnlyList<double> sampleValues)
            => Math.Max(
                Math.Abs(sampleValues.Min()),
                Math.Abs(sampleValues.Max()));
    }
}
