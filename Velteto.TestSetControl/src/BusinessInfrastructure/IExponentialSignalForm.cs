using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// An exponential signal form, with the time constant given as a TimeSpan.
    /// </summary>
    public interface IExponentialSignalForm : ISignalForm
    {        
        /// <summary>
        /// Gets or sets the Tau value determined by the exponential curve.
        /// </summary>
        TimeSpan Tau { get; set; }
    }
}
