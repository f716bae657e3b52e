/*
 * Closes a declaration; its Label takes the position after the last wait when some wait jumps to
 * it.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// A sequence end command.
    /// </summary>
    internal class SequenceEndCommand : SequenceCommand
    {
        public SequenceEndCommand(ISequenceLabel endLabel)
        {
            this.Label = endLabel;
        }

        public ISequenceLabel Label { get; }
    }
}
