using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides the BinaryOutput-Interface.
	/// </summary>
	public interface IBinaryOutputs : ICommandExecution, ITestSetFunctionality
	{
		/// <summary>
		/// List of Binary Outputs which are locked by this BinaryOutput instance
		/// </summary>
		IReadOnlyList<IBinaryOutput> LockedBinaryOutputs { get; }

		/// <summary>
		/// Gets a list of available BinaryOutputs.
		/// </summary>
		/// <param name="virtualOutputs">if set to <c>true</c> include virtual BinaryOutputs.</param>
		/// <returns>list of available/unlocked BinaryOutput objects</returns>
		Task<IReadOnlyList<IBinaryOutput>> GetAvailableOutputsAsync(bool virtualOutputs = false);

		/// <summary>
		/// Requests access to the binary outputs.
		/// </summary>
		/// <param name="binaryOutputs">List of BinaryOutputs which shall be requested.
		/// Wildcards like <c>OUT_*</c> or <c>*_OE1</c> are allowed.</param>
		Task RequestAsync(IReadOnlyList<IBinaryOutput> binaryOutputs);

		/// <summary>
		/// Applies the specified configuration to the previously locked binary outputs.
		/// </summary>
		/// <param name="configurations">List of configurations.</param>
		Task ConfigureOutputsAsync(IReadOnlyList<BinaryOutputConfiguration> configurations);

		/// <summary>
		/// Sets the state of Binary Outputs immediately.
		/// </summary>
		/// <param name="binaryOutputs">BinaryOutputs, which shall be set.</param>
		/// <param name="isClosed">if set to <c>true</c> output state will be set to closed; otherwise open.</param>
		/// <remarks>
		/// Binary Outputs declared as virtual will be ignored.
		/// </remarks>
		void SetOutputs(IReadOnlyList<IBinaryOutput> binaryOutputs, bool isClosed);

		/// <summary>
		/// Queries the state of the binary outputs.
		/// </summary>
		/// <param name="binaryOutputs">list of input objects for which the actual state shall be queried.</param>
		Task<IReadOnlyList<BinaryOutputState>> GetOutputsStateAsync(IReadOnlyList<IBinaryOutput> binaryOutputs);

		/// <summary>
		/// Sets the outputs state asynchronous.
		/// </summary>
		/// <param name="binaryOutputsState">list of outputs which states shall be set.</param>
		Task SetOutputsStateAsync(IReadOnlyList<BinaryOutputState> binaryOutputsState);
	}
}
