/*
 * Adds no members to SequenceValueCommand; only its type distinguishes it.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class SequenceSetLoopCommand : SequenceValueCommand
    {
    }
}
