using Velteto.TestSetControl.Core;
using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// A single defined pulse form of a user defined transient signal.
    /// </summary>
    public interface ITransientUserSignalForm : ISignalForm
    {
        /// <summary>
        /// Sampling rate of the user signal. Minimum can vary between different models of the test set.
        /// Typical value is 1000 samples per second.
        /// </summary>
        double SamplingRate { get; set; }

        /// <summary>
        /// Array of individual sample values. One sample is the minimum amount of data. The range of one value depends also on the
        /// test set amplifier model.
        /// </summary>
        IReadOnlyList<double> SampleValues { get; set; }

        /// <summary>
        /// Pulse shift. The pulse is generated with the given delay.
        /// </summary>
        double StartAt { get; set; }
    }
}
