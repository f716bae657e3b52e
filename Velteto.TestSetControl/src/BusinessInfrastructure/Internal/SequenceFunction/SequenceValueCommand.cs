/*
 * Base for sequence commands carrying one integer Value, with no range checked here.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    using Velteto.TestSetControl.Foundation;

    internal class SequenceValueCommand : SequenceCommand
    {
        public int Value { get; set; }
    }
}
