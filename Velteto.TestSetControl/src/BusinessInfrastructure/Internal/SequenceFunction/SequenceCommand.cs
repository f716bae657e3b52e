namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// The command base class for sequence commands.
    /// </summary>
    internal class SequenceCommand : Command
    {
    }
}
