using System.Collections.Generic;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction
{
    /// <summary>
    /// Command that acts on a set of binary outputs.
    /// </summary>
    /// <seealso cref="T:Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction.BinaryOutputCommand" />
    internal class BinaryOutputSetCommand : BinaryOutputCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutputSetCommand"/> class.
        /// </summary>
        /// <param name="binaryOutputs">The binary outputs that this command acts on.</param>
        /// <param name="isClosed">if set to <c>true</c> the binary outputs are to be closed, otherwise
        /// they are to be opened.</param>
        public BinaryOutputSetCommand(IEnumerable<IBinaryOutput> binaryOutputs, bool isClosed)
        {
            // Stored as given and not copied; it is only read when the queued command is built.
            BinaryOutputs = binaryOutputs;
            IsClosed = isClosed;
        }

        /// <summary>
        /// Gets the binary outputs that this command acts on.
        /// </summary>
        /// <value>
        /// The binary outputs.
        /// </value>
        public IEnumerable<IBinaryOutput> BinaryOutputs { get; }

        /// <summary>
        /// Gets the a value indicating whether the binary outputs are to be closed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the binary outputs are to be closed; <c>false</c> if they are to be opened.
        /// </value>
        public bool IsClosed { get; }
    }
}
