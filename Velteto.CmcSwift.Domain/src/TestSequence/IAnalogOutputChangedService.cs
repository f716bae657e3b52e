using System;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// Reports every change of an analog output value or mode of the domain.
    /// </summary>
    public interface IAnalogOutputChangedService
    {
        event EventHandler<AnalogOutputChangedEventArgs> Changed;
    }
}
