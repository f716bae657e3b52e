using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{  
    /// <summary>
    /// Provides access to binary output services.
    /// </summary>
    public static class BinaryOutputsExtensions
    {
        /// <summary>
        /// Requests <see cref="IBinaryOutput"/> objects
        /// This method is required to request outputs before they can be used.
        /// </summary>
        /// <param name="outputs"> Array of <see cref="IBinaryOutput"/> objects to request.</param>
        public static Task RequestAsync(this IBinaryOutputs binaryOutputsFunction, params IBinaryOutput[] outputs)
        {
            // Forwards the params array as a list.
            return binaryOutputsFunction.RequestAsync(outputs);
        }

		public static Task<IReadOnlyList<BinaryOutputState>> GetOutputStateAsync(this IBinaryOutputs binaryOutputsFunction, params IBinaryOutput[] binaryOutputs)
		{
			return binaryOutputsFunction.GetOutputsStateAsync(binaryOutputs);
		}

		public static Task SetOutputsStateAsync(this IBinaryOutputs binaryOutputsFunction, params BinaryOutputState[] binaryOutputsState)
		{
			return binaryOutputsFunction.SetOutputsStateAsync(binaryOutputsState);
		}

		public static void SetOutput(this IBinaryOutputs binaryOutputsFunction, IBinaryOutput binaryOutput, bool isClosed)
		{
			// Wraps the single output in a one-element array.
			binaryOutputsFunction.SetOutputs(new[] { binaryOutput }, isClosed);
		}
	}
}
