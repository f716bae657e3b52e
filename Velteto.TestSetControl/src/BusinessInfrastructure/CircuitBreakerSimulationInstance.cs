using System.Runtime.CompilerServices;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Describes one circuit breaker object for one simulation instance.
    /// </summary>
    public class CircuitBreakerSimulationInstance : Freezable
    {
        /// <summary>
        /// These backing fields are written only through SetProperty. Once the instance is frozen,
        /// every setter throws.
        /// </summary>
        private double tripTime;
        private double closeTime;
        private double cb52ATrip;
        private double cb52BTrip;
        private double cb52AClose;
        private double cb52BClose;

        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerSimulationInstance"/> class.
        /// </summary>
        /// <param name="tripInputs">Trip binary inputs.</param>
        /// <param name="closeInputs">Close binary inputs.</param>
        /// <param name="cb52AOutputs">The cb52a outputs.</param>
        /// <param name="cb52BOutputs">The cb52b outputs.</param>
        public CircuitBreakerSimulationInstance(CircuitBreakerBinaryInputs tripInputs, CircuitBreakerBinaryInputs closeInputs, CircuitBreakerBinaryOutputs cb52AOutputs, CircuitBreakerBinaryOutputs cb52BOutputs)
        {
            // A null group is replaced by an empty three-pole group, so the properties are never
            // null. The default 52a outputs use And routing and the default 52b outputs use Or
            // routing.
            TripInputs = tripInputs ?? new CircuitBreakerBinaryInputs(null);
            CloseInputs = closeInputs ?? new CircuitBreakerBinaryInputs(null);
            CB52AOutputs = cb52AOutputs ?? new CircuitBreakerBinaryOutputs(null, BinaryOutputRouting.And);
            CB52BOutputs = cb52BOutputs ?? new CircuitBreakerBinaryOutputs(null, BinaryOutputRouting.Or);
        }

        /// <summary>
        /// Gets the trip inputs.
        /// </summary>
        /// <value>
        /// The trip inputs.
        /// </value>
        public CircuitBreakerBinaryInputs TripInputs { get; }

        /// <summary>
        /// Gets the close inputs.
        /// </summary>
        /// <value>
        /// The close inputs.
        /// </value>
        public CircuitBreakerBinaryInputs CloseInputs { get; }

        /// <summary>
        /// Gets the cb52a outputs.
        /// </summary>
        /// <value>
        /// The cb52a outputs.
        /// </value>
        public CircuitBreakerBinaryOutputs CB52AOutputs { get; }

        /// <summary>
        /// Gets the cb52b outputs.
        /// </summary>
        /// <value>
        /// The cb52b outputs.
        /// </value>
        public CircuitBreakerBinaryOutputs CB52BOutputs { get; }

        /// <summary>
        /// Trip time is calculated automatically with respect to the clock length.
        /// </summary>
        public double TripTime
        {
            get => tripTime;
            // This rounds to the nearest multiple of 0.0008, with halves rounding up. For example,
            // 0.0050 becomes 0.0054 - 0.0006 = 0.0048. Because it is floating-point arithmetic,
            // the result can differ from an exact multiple by a tiny amount.
            set => SetProperty(ref tripTime, value + 0.0004 - (value + 0.0004) % 0.0008);
        }

        /// <summary>
        /// Close time is calculated automatically with respect to the clock length.
        /// </summary>
        public double CloseTime
        {
            get => closeTime;
            // This applies the same rounding to the nearest multiple of 0.0008 as TripTime. For
            // example, 0.0013 becomes 0.0017 - 0.0001 = 0.0016.
            set => SetProperty(ref closeTime, value + 0.0004 - (value + 0.0004) % 0.0008);
        }

        /// <summary>
        /// The cb52a trip delay.
        /// </summary>
        public double CB52ATrip
        {
            get => cb52ATrip;
            // The contact delays are stored unrounded, unlike the trip and close times.
            set => SetProperty(ref cb52ATrip, value);
        }

        /// <summary>
        /// The cb52b trip delay.
        /// </summary>
        public double CB52BTrip
        {
            get => cb52BTrip;
            set => SetProperty(ref cb52BTrip, value);
        }

        /// <summary>
        /// The cb52a delay.
        /// </summary>
        public double CB52AClose
        {
            get => cb52AClose;
            set => SetProperty(ref cb52AClose, value);
        }

        /// <summary>
        /// The cb52b close delay.
        /// </summary>
        public double CB52BClose
        {
            get => cb52BClose;
            set => SetProperty(ref cb52BClose, value);
        }
    }
}
