using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Group of binary inputs for CB trip and close.
    /// <para></para>
    /// There are two possibilities to define the group of binary inputs.
    /// <para></para>
    /// In the case of three-pole CB only <see cref="ThreePoleInputs"/> is used while single-pole CBs
    /// must have defined binary inputs for all the phases <see cref="PhaseL1Inputs"/>, <see cref="PhaseL2Inputs"/> and <see cref="PhaseL3Inputs"/>
    /// </summary>
    public class CircuitBreakerBinaryInputs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerBinaryInputs"/> class.
        /// </summary>
        /// <param name="threePoleInputs">Binary inputs for three-pole trip or close.</param>
        public CircuitBreakerBinaryInputs(IReadOnlyList<IBinaryInput> threePoleInputs)
        {
            // A null list becomes an empty array, so callers can enumerate every group without
            // null checks. This constructor leaves all three phase groups empty.
            ThreePoleInputs = threePoleInputs ?? System.Array.Empty<IBinaryInput>();
            PhaseL1Inputs = System.Array.Empty<IBinaryInput>();
            PhaseL2Inputs = System.Array.Empty<IBinaryInput>();
            PhaseL3Inputs = System.Array.Empty<IBinaryInput>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerBinaryInputs"/> class.
        /// </summary>
        /// <param name="phaseL1Inputs">Binary inputs for trip or close of phase L1.</param>
        /// <param name="phaseL2Inputs">Binary inputs for trip or close of phase L2.</param>
        /// <param name="phaseL3Inputs">Binary inputs for trip or close of phase L3.</param>
        public CircuitBreakerBinaryInputs(IReadOnlyList<IBinaryInput> phaseL1Inputs, IReadOnlyList<IBinaryInput> phaseL2Inputs, IReadOnlyList<IBinaryInput> phaseL3Inputs)
        {
            // This constructor is the single-pole form. The three-pole group stays empty, and each
            // null phase list becomes an empty array. All three phases are taken as given, with no
            // check that each has inputs.
            ThreePoleInputs = System.Array.Empty<IBinaryInput>();
            PhaseL1Inputs = phaseL1Inputs ?? System.Array.Empty<IBinaryInput>();
            PhaseL2Inputs = phaseL2Inputs ?? System.Array.Empty<IBinaryInput>();
            PhaseL3Inputs = phaseL3Inputs ?? System.Array.Empty<IBinaryInput>();
        }

        /// <summary>
        /// Gets the three-pole binary inputs.
        /// </summary>
        /// <value>
        /// The three-pole binary inputs.
        /// </value>
        public IReadOnlyList<IBinaryInput> ThreePoleInputs { get; }

        /// <summary>
        /// Gets the phase L1 binary inputs.
        /// </summary>
        /// <value>
        /// The phase L1 binary inputs.
        /// </value>
        public IReadOnlyList<IBinaryInput> PhaseL1Inputs { get; }

        /// <summary>
        /// Gets the phase L2 binary inputs.
        /// </summary>
        /// <value>
        /// The phase L2 binary inputs.
        /// </value>
        public IReadOnlyList<IBinaryInput> PhaseL2Inputs { get; }

        /// <summary>
        /// Gets the phase L3 binary inputs.
        /// </summary>
        /// <value>
        /// The phase L3 binary inputs.
        /// </value>
        public IReadOnlyList<IBinaryInput> PhaseL3Inputs { get; }
    }
}
