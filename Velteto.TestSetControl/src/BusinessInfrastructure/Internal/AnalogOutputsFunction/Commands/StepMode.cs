using Velteto.TestSetControl.Core;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
    /// <summary>
    /// NotDefined is 0, which makes it the default.
    /// </summary>
    internal enum StepMode
    {
        /// <summary>
        /// The step mode was not defined.
        /// </summary>
        NotDefined = 0,
        /// <summary>
        /// The step mode is enabled by calling <see cref="IAnalogOutputChannels.Execute(Engine, Nullable{TimeSpan})"/>.
        /// </summary>
        Execute = 1
    }
}
