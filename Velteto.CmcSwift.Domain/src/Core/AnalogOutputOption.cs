namespace Velteto.CmcSwift.Domain.Core
{
    /// <summary>
    /// Amplifier option of one CMC 500 output block; X means no option in that block.
    /// </summary>
    public enum AnalogOutputOption
    {
        X,
        U,
        V,
        S,
        H
    }
}
