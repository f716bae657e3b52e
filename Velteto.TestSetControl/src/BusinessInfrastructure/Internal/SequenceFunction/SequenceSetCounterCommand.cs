/*
 * Adds a counter index to the inherited Value. Nothing here checks its range.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    using Velteto.TestSetControl.Foundation;

    internal class SequenceSetCounterCommand : SequenceValueCommand
    {
        public int CounterIndex { get; set; }
    }
}
