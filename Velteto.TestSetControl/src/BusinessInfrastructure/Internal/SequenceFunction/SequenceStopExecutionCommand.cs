/*
 * A SequenceCommand with no data; its type alone identifies it.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    internal class SequenceStopExecutionCommand : SequenceCommand
    {
    }
}
