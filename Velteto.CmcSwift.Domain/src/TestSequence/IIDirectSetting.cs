namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// A setting with per-channel current values.
    /// </summary>
    public interface IIDirectSetting
    {
        IAnalogTuple I { get; }
    }
}
