using System;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Input mapping to CMC.
    /// </summary>
    /// <seealso cref="Velteto.TestSetControl.BusinessInfrastructure.CmcMapping" />
    public class InputCmcMapping : CmcMapping
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InputCmcMapping"/> class.
        /// </summary>
        /// <param name="binaryInput">The binary input.</param>
        /// <exception cref="ArgumentNullException">binaryInput</exception>
        public InputCmcMapping(IBinaryInput binaryInput)
        {
            // The binary input is required. Bit, Value and Inverted keep their defaults until set.
            BinaryInput = binaryInput ?? throw new ArgumentNullException(nameof(binaryInput));
        }

        /// <summary>
        /// Gets the binary input.
        /// </summary>
        public IBinaryInput BinaryInput { get; }
    }
}
