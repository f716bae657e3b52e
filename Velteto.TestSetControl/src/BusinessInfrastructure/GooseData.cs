using Velteto.TestSetControl.Core;
using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Base of the GOOSE.
    /// </summary>
    public abstract class GooseData
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="GooseData"/> is enabled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled { get; set; } = true;

        /// <summary>
        /// Gets or sets the simulate flag.
        /// </summary>
        public SimulateFlag SimulateFlag { get; set; } = SimulateFlag.Inherited;

        /// <summary>
        /// Initializes a new instance of the <see cref="GooseData"/> class.
        /// </summary>
        /// <param name="info">The information.</param>
        /// <exception cref="ArgumentNullException">info</exception>
        protected GooseData(BasicGooseInfo info)
        {
            // A null info throws here, before any derived constructor body runs.
            Info = info ?? throw new ArgumentNullException(nameof(info));
        }

        /// <summary>
        /// Gets the information.
        /// </summary>
        public BasicGooseInfo Info { get; }

        /// <summary>
        /// Validates the GooseData.
        /// </summary>
        internal virtual void Validate()
        {
            Info.Validate();
        }
    }
}
