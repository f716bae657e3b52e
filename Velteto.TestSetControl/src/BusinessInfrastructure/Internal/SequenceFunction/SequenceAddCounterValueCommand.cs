namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// A sequence command that adds a value to a counter.
    /// </summary>
    internal class SequenceAddCounterValueCommand : SequenceValueCommand
    {
        /// <summary>
        /// Holds the instrument-side index from 1, as set by AddCounter.
        /// </summary>
        public int CounterIndex { get; set; }
    }
}
