namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// A setting with a three-phase fault current.
    /// </summary>
    public interface II3FaultSetting
    {
        IAnalogValue IF { get; }
    }
}
