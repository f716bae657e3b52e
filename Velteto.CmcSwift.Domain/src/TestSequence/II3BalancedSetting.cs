namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// A setting with one balanced three-phase current value.
    /// </summary>
    public interface II3BalancedSetting
    {
        IAnalogValue I { get; }
    }
}
