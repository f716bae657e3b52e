using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{

    /// <summary>
    /// Contains generic information about the range of an analog output.
    /// </summary>
    public class AnalogOutputRange
    {
        /// <summary>
        /// The values are stored as given and not checked.
        /// </summary>
        public AnalogOutputRange(SignalType signalType, int wiringImageIndex, double range)
        {
            this.SignalType = signalType;
            this.WiringImageIndex = wiringImageIndex;
            this.Range = range;
        }

        /// <summary>
        /// Gets the <see cref="SignalType"/> this range information is about.
        /// </summary>
        public SignalType SignalType { get; }

        /// <summary>
        /// Gets the index of the wiring image that visualizes details of the <see cref="SignalType"/> and its range.
        /// </summary>
        public int WiringImageIndex { get; }

        /// <summary>
        /// Gets the peak value of the <see cref="SignalType"/>, typically specified in Volt or Ampere.
        /// </summary>
        public double Range { get; }
    }
}
