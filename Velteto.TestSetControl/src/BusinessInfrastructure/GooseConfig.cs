using Velteto.TestSetControl.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Goose message.
    /// </summary>
    public class GooseConfig
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GooseConfig"/> class.
        /// </summary>
        /// <param name="subscriptions">The subscriptions.</param>
        /// <param name="simulations">The simulations.</param>
        public GooseConfig(IEnumerable<GooseSubscription> subscriptions, IEnumerable<GooseSimulation> simulations)
        {
            // Both inputs are copied into arrays here, so later changes to the source sequences
            // are not seen. A null input becomes an empty list.
            Subscriptions = new ReadOnlyCollection<GooseSubscription>(subscriptions?.ToArray() ?? Array.Empty<GooseSubscription>());
            Simulations = new ReadOnlyCollection<GooseSimulation>(simulations?.ToArray() ?? Array.Empty<GooseSimulation>());
        }

        /// <summary>
        /// Gets or sets a value indicating whether [general simulation flag].
        /// </summary>
        public bool GeneralSimulationFlag { get; set; }

        /// <summary>
        /// Gets the subscriptions.
        /// </summary>
        public IReadOnlyList<GooseSubscription> Subscriptions { get; }

        /// <summary>
        /// Gets the simulations.
        /// </summary>
        public IReadOnlyList<GooseSimulation> Simulations { get; }

        /// <summary>
        /// Validates the GooseConfig.
        /// </summary>
        internal void Validate()
        {
            // Two subscriptions are duplicates when they match on the reference, MAC address, IP
            // address and adapter together. Anonymous types compare their members with Equals. The
            // duplicate check runs before any per-item validation.
            if(Subscriptions.Count != Subscriptions.Select(x => new { x.Info.GooseControlBlockReference, x.Info.DestinationAddress.MacAddress, x.Info.DestinationAddress.IPAddress, x.Info.EthernetAdapter }).Distinct().Count())
            {
                throw new TestSetException("Duplicate GOOSESubscription is not allowed", null, EngineErrorCode.GooseCBReferenceDuplicated);
            }

            // Simulations use the same duplicate key but are checked separately, so a subscription
            // and a simulation may share a key.
            if(Simulations.Count != Simulations.Select(x => new { x.Info.GooseControlBlockReference, x.Info.DestinationAddress.MacAddress, x.Info.DestinationAddress.IPAddress, x.Info.EthernetAdapter }).Distinct().Count())
            {
                throw new TestSetException("Duplicate GOOSESimulation is not allowed", null, EngineErrorCode.GooseCBReferenceDuplicated);
            }

            // Validation stops at the first item that throws.
            foreach(var subscription in Subscriptions)
            {
                subscription.Validate();
            }

            foreach(var simulation in Simulations)
            {
                simulation.Validate();
            }
        }
    }
}
