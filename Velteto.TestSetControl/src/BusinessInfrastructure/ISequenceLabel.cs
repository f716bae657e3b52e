namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Jump target within a declared sequence; it carries no members, the sequence resolves its position.
    /// </summary>
    public interface ISequenceLabel
    {
    }
}
