using Velteto.TestSetControl.Core;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// A single defined pulse form of a triangle signal.
    /// </summary>
    public interface ITriangleSignalForm : ISignalForm
    {
        /// <summary>
        /// Frequency of the signal. The range depends on the device model.
        /// </summary>
        double Frequency { get; set; }

        /// <summary>
        /// Pulse form shift. The phase is shifted by the specified number of time units in positive direction. 
        /// The range depends on the device model.
        /// </summary>
        double Phase { get; set; }

        /// <summary>
        /// Duty cylce. Percentage of the positive value, the remaining part below the zero axis. Range from 0 to 100%.
        /// </summary>
        double DutyCycle { get; set; }

        /// <summary>
        /// Positive or negative increment of the frequency. It defines how much the frequency is altered for each generator cycle.
        /// Unit is Hertz.
        /// </summary>
        double FrequencyStep { get; set; }

        /// <summary>
        /// Positive or negative increment of the phase. It defines how much the phase is altered for each generator cycle.
        /// Unit is relexpr to 1 signal period.
        /// </summary>
        double PhaseStep { get; set; }
    }
}
