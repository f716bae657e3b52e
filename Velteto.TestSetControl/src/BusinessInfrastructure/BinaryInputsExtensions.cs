using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Provides access to binary input services.
    /// </summary>
    public static class BinaryInputsExtensions
    {

        /// <summary>
        /// Requests <see cref="IBinaryInput"/> objects
        /// This method is required to request inputs before they can be used.
        /// </summary>
        /// <param name="binaryInputs"> Array of <see cref="IBinaryInput"/> objects to request.</param>
        public static Task RequestAsync(this IBinaryInputs binaryInputsFunction, params IBinaryInput[] binaryInputs)
        {
            // Passes true as the second argument.
            return binaryInputsFunction.RequestAsync(binaryInputs, true);
        }

        /// <summary>
        /// Forwards the params array as a list.
        /// </summary>
        public static Task<IReadOnlyList<IBinaryInputState>> GetInputsStateAsync(this IBinaryInputs binaryInputsFunction, params IBinaryInput[] binaryInputs)
        {
            return binaryInputsFunction.GetInputsStateAsync(binaryInputs);
        }
    }
}
