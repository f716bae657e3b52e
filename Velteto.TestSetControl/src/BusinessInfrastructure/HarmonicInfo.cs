/*
 * Describes one harmonic by its order, amplitude factor and phase, with range checks in the
 * setters.
 */
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    public class HarmonicInfo
    {
        private int harmonicIndex = 2;
        private double amplitudeFactor = 1.0;

        /// <summary>
        /// Assigns through the properties, so the constructor throws ArgumentException for an index
        /// below 2 or a factor outside [0, 106]. The field defaults 2 and 1.0 are always
        /// overwritten here.
        /// </summary>
        public HarmonicInfo(int harmonicIndex, double amplitudeFactor, double phase)
        {
            HarmonicIndex = harmonicIndex;
            AmplitudeFactor = amplitudeFactor;
            Phase = phase;
        }

        public int HarmonicIndex
        {
            get => harmonicIndex;
            set
            {
                if (value < 2)
                {
                    throw new ArgumentException("HarmonicIndex must be not be smaller than 2.", nameof(HarmonicIndex));
                }

                harmonicIndex = value;
            }
        }

        public double AmplitudeFactor
        {
            get => amplitudeFactor;
            set
            {
                // Both bounds are inclusive: 0 and 106 pass, while 106.1 throws.
                if (value < 0 || value > 106)
                {
                    throw new ArgumentException("AmplitudeFactor must be in the interval [0, 106].", nameof(AmplitudeFactor));
                }

                amplitudeFactor = value;
            }
        }

        public double Phase { get; set; }
    }

}
