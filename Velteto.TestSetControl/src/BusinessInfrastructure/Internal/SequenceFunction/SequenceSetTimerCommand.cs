/*
 * Adds no members to SequenceValueCommand; its type alone distinguishes it.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    internal class SequenceSetTimerCommand : SequenceValueCommand
    {
    }
}
