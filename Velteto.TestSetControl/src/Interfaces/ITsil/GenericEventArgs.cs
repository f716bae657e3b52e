/*
 * Event data that wraps a single value of any type, fixed at construction.
 */
using System;

namespace Velteto.TestSetControl.Interfaces.ITsil
{

    public class GenericEventArgs<T> : EventArgs
    {
        public GenericEventArgs(T value)
        {
            this.Value = value;
        }

        public T Value { get; }
    }
}
