/*
 * Empty implementation of ISequenceLabel with no data of its own.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    internal class SequenceLabel : ISequenceLabel
    {
    }
}
