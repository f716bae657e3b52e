namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Represents the configuration of an input or output (pin) of an <see cref="IBinaryIo"/> object.
    /// </summary>
    public class BinaryOutputState
    {
        /// <summary>
        /// The state parameter is stored as IsClosed.
        /// </summary>
        public BinaryOutputState(IBinaryOutput binaryOutput, bool state)
        {
            BinaryOutput = binaryOutput;
            IsClosed = state;
        }

        /// <summary>
        /// Gets the associated binary output object.
        /// </summary>
        public IBinaryOutput BinaryOutput { get; }

        /// <summary>
        /// Gets a value indicating if the pin is closed.
        /// </summary>
        /// <remarks>
        /// <c>True</c> indicates that the output is closed which means non-voltage-free.
        /// <c>False</c> indicates that the output is open which means voltage-free (default)
        /// </remarks>
        public bool IsClosed { get; }
    }
}
