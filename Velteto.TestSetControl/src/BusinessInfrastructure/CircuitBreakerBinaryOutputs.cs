using System;
using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Group of binary outputs for CB trip and close.
    /// <para></para>
    /// In the case of three-pole CB only <see cref="ThreePoleOutputs"/> is used while single-pole CBs
    /// must have defined binary outputs for all the phases <see cref="PhaseL1Outputs"/>, <see cref="PhaseL2Outputs"/> and <see cref="PhaseL3Outputs"/>
    /// </summary>
    public class CircuitBreakerBinaryOutputs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerBinaryOutputs"/> class.
        /// </summary>
        /// <param name="threePoleOutputs">The three-pole binary outputs.</param>
        /// <param name="routing">The binary output routing.</param>
        public CircuitBreakerBinaryOutputs(IReadOnlyList<IBinaryOutput> threePoleOutputs, BinaryOutputRouting routing)
        {
            // This constructor is the three-pole form. A null list becomes an empty array, and the
            // phase groups stay empty.
            ThreePoleOutputs = threePoleOutputs ?? System.Array.Empty<IBinaryOutput>();
            PhaseL1Outputs = System.Array.Empty<IBinaryOutput>();
            PhaseL2Outputs = System.Array.Empty<IBinaryOutput>();
            PhaseL3Outputs = System.Array.Empty<IBinaryOutput>();
            // Routing is stored only by this constructor.
            Routing = routing;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitBreakerBinaryOutputs"/> class.
        /// </summary>
        /// <param name="phaseL1Outputs">The phase L1 outputs.</param>
        /// <param name="phaseL2Outputs">The phase L2 outputs.</param>
        /// <param name="phaseL3Outputs">The phase L3 outputs.</param>
        public CircuitBreakerBinaryOutputs(IReadOnlyList<IBinaryOutput> phaseL1Outputs, IReadOnlyList<IBinaryOutput> phaseL2Outputs, IReadOnlyList<IBinaryOutput> phaseL3Outputs)
        {
            // This constructor is the single-pole form and never sets Routing, so Routing keeps
            // the default value of BinaryOutputRouting.
            ThreePoleOutputs = System.Array.Empty<IBinaryOutput>();
            PhaseL1Outputs = phaseL1Outputs ?? System.Array.Empty<IBinaryOutput>();
            PhaseL2Outputs = phaseL2Outputs ?? System.Array.Empty<IBinaryOutput>();
            PhaseL3Outputs = phaseL3Outputs ?? System.Array.Empty<IBinaryOutput>();
        }

        /// <summary>
        /// Gets the three-pole binary outputs.
        /// </summary>
        /// <value>
        /// The three-pole binary outputs.
        /// </value>
        public IReadOnlyList<IBinaryOutput> ThreePoleOutputs { get; }

        /// <summary>
        /// Gets the phase L1 binary outputs.
        /// </summary>
        /// <value>
        /// The phase L1 binary outputs.
        /// </value>
        public IReadOnlyList<IBinaryOutput> PhaseL1Outputs { get; }

        /// <summary>
        /// Gets the phase L2 binary outputs.
        /// </summary>
        /// <value>
        /// The phase L2 binary outputs.
        /// </value>
        public IReadOnlyList<IBinaryOutput> PhaseL2Outputs { get; }

        /// <summary>
        /// Gets the phase L3 binary outputs.
        /// </summary>
        /// <value>
        /// The phase L3 binary outputs.
        /// </value>
        public IReadOnlyList<IBinaryOutput> PhaseL3Outputs { get; }

        /// <summary>
        /// Gets the output routing.
        /// </summary>
        /// <value>
        /// The output routing.
        /// </value>
        public BinaryOutputRouting Routing { get; }
    }
}
