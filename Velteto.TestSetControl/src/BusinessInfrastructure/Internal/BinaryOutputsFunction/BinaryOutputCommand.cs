namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction
{
    /// <summary>
    /// Base for commands that act on binary outputs.
    /// </summary>
    internal class BinaryOutputCommand : Command
    {
    }
}
