namespace Velteto.CmcSwift.Domain.TestSignals
{
    /// <summary>
    /// How the primary and secondary values of a ratio are entered: X:X, X/√3:X/√3, X/√3:X/3, or a
    /// ratio at the secondary nominal value.
    /// </summary>
    public enum AnalogOutputRatioSettingMode
    {
        XToX,
        XSqrt3ToXSqrt3,
        XSqrt3ToX3,
        RatioAtSecNominal
    }
}
