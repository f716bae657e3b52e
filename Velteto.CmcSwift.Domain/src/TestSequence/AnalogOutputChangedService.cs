/*
 * Raises Changed for analog output value or mode changes; with no subscribers the null-conditional
 * call skips building the event args.
 */
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    using System;

    internal class AnalogOutputChangedService : IAnalogOutputChangedService
    {
        public event EventHandler<AnalogOutputChangedEventArgs> Changed;

        public void RaiseChanged(IParentProvider source, string name, QuantityBase value)
        {
            // Handlers get the result of value.Clone() rather than the caller's reference; a null
            // value throws here when a handler is attached.
            Changed?.Invoke(this, new AnalogOutputChangedEventArgs(source, name, (QuantityBase)value.Clone()));
        }

        public void RaiseChanged(IParentProvider source, string name, string mode)
        {
            Changed?.Invoke(this, new AnalogOutputChangedEventArgs(source, name, mode));
        }
    }
}
