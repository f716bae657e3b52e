using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSequence
{
    /// <summary>
    /// One named phasor: amplitude and phase in degrees.
    /// </summary>
    public interface IAnalogValue
    {
        string Name { get; }

        QuantityBase Amplitude { get; }

        QuantityBase Phase { get; }

        /// <summary>
        /// The unit factor of the amplitude.
        /// </summary>
        UnitFactor NominalFactor { get; set; }
    }
}
