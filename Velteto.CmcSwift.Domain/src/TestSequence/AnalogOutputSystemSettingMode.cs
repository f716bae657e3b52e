namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// How the values of an output system are entered: per channel, as one balanced value, or as a
    /// fault.
    /// </summary>
    public enum AnalogOutputSystemSettingMode
    {
        Direct,
        Balanced,
        Fault
    }
}
