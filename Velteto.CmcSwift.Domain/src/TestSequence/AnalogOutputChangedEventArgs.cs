/*
 * Carries one analog output change, giving the source and output name plus either a new quantity
 * value or a new mode string.
 */
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    using System;

    public class AnalogOutputChangedEventArgs : EventArgs
    {
        public AnalogOutputChangedEventArgs(IParentProvider source, string name, QuantityBase newValue)
            : this(source, name)
        {
            NewValue = newValue;
        }

        public AnalogOutputChangedEventArgs(IParentProvider source, string name, string newMode)
            : this(source, name)
        {
            NewMode = newMode;
        }

        /// <summary>
        /// Both public constructors chain here and then set exactly one of NewValue or NewMode, so
        /// the other stays null for the event handlers.
        /// </summary>
        private AnalogOutputChangedEventArgs(IParentProvider source, string name)
        {
            Source = source;
            Name = name;
        }

        public IParentProvider Source { get; }

        public string Name { get; }

        public QuantityBase NewValue { get; }

        public string NewMode { get; }
    }
}
