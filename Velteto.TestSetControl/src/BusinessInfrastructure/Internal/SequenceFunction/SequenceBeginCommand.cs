/*
 * Opens a declaration; the generator writes seq:clr and seq:begin for it, followed by its block
 * commands.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// A sequence begin command
    /// </summary>
    internal class SequenceBeginCommand : SequenceBlock
    {
        public SequenceBeginCommand(ISequenceLabel beginLabel)
        {
            this.Label = beginLabel;
        }
    }
}
