using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Output mapping for CMC.
    /// </summary>
    /// <seealso cref="Velteto.TestSetControl.BusinessInfrastructure.CmcMapping" />
    public class OutputCmcMapping : CmcMapping
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OutputCmcMapping"/> class.
        /// </summary>
        /// <param name="binaryOutput">The binary output.</param>
        /// <exception cref="ArgumentNullException">binaryOutput</exception>
        public OutputCmcMapping(IBinaryOutput binaryOutput)
        {
            // The binary output is required. Bit, Value and Inverted keep their defaults until
            // set.
            BinaryOutput = binaryOutput ?? throw new ArgumentNullException(nameof(binaryOutput));
        }

        /// <summary>
        /// Gets the binary output.
        /// </summary>
        public IBinaryOutput BinaryOutput { get; }
    }
}
