/*
 * An immutable pair holding a pulse's amplitude and time offset, both fixed at construction.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction
{
    class TravelingWavePulse
    {
        public TravelingWavePulse(double amplitude, double offset)
        {
            Amplitude = amplitude;
            Offset = offset;
        }

        public double Amplitude { get; }
        public double Offset { get; }
    }
}
