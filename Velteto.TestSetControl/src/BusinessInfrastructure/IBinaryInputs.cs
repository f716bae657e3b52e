using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides access to the Binary Input function of the test set.
	/// </summary>
	public interface IBinaryInputs : ITestSetFunctionality
	{
		/// <summary>
		/// List of Binary Inputs which are locked by this BinaryInput instance
		/// </summary>
		IReadOnlyList<IBinaryInput> LockedBinaryInputs { get; }

		/// <summary>
		/// Gets the event buffer.
		/// </summary>
		IEventBuffer EventBuffer { get; }

		/// <summary>
		/// Event raised when one or more binary inputs changed state.
		/// </summary>
		event EventHandler<BinaryInputsChangedEventArgs> BinaryInputsChanged;

		/// <summary>
		/// Gets a list of available/unlocked BinaryInput objects
		/// which might be specified when calling the Request method.
		/// </summary>
		/// <param name="virtualInputs">if set to <c>true</c> include virtual BinaryInputs.</param>
		/// <param name="lockedInputsToo">
		/// if set to <c>true</c> include locked BinaryInputs;
		/// Note: Only BinaryInputs which have been allocated/locked by this BinaryInput instance will
		/// be included in the returned list.
		/// Wildcards like <c>IN_*</c> or <c>*_IE1</c> are allowed.
		/// </param>
		/// <returns></returns>
		Task<IReadOnlyList<IBinaryInput>> GetAvailableInputsAsync(bool virtualInputs = false, bool lockedInputsToo = false);

		/// <summary>
		/// Reserves a BinaryInput function from the test set.
		/// </summary>
		/// <param name="binaryInputs">List of binary inputs which shall be configured/locked.</param>
		/// <param name="lockEventBuffer">flag if the event buffer should be locked too.</param>
		/// <remarks>
		/// This method must be called before any other function of this interface can be used.
		/// </remarks>
		Task RequestAsync(IReadOnlyList<IBinaryInput> binaryInputs, bool lockEventBuffer = true);

		/// <summary>
		/// Applies the specified configuration to the previously locked binary inputs.
		/// </summary>
		/// <param name="configurations">List of configurations.</param>
		Task ConfigureInputsAsync(IReadOnlyList<BinaryInputConfiguration> configurations);

		/// <summary>
		/// Queries the configurations applied to the specified binary inputs.
		/// </summary>
		/// <param name="binaryInputs">list of input objects for which the configuration shall be queried.</param>
		Task<IReadOnlyList<BinaryInputConfiguration>> GetInputConfigurationsAsync(IReadOnlyList<IBinaryInput> binaryInputs);

		/// <summary>
		/// Queries the actual state of the binary input contacts.
		/// </summary>
		/// <param name="binaryInputs">list of input objects for which the actual state shall be queried.</param>
		Task<IReadOnlyList<IBinaryInputState>> GetInputsStateAsync(IReadOnlyList<IBinaryInput> binaryInputs);

		/// <summary>
		/// Gets the state of all binary inputs which changes were notified by the
		/// StateChanged events.
		/// </summary>
		/// <returns>Binary input states</returns>
		/// <remarks>
		/// The event buffer must be acquired (by requesting it or passing lockEventBuffer=true) for this call.
		/// If binary input events occur which are not currently observed by the <see cref="BinaryInputsChanged"/>
		/// event, they are tracked with value <c>NotAvailable</c>.
		/// </remarks>
		IReadOnlyList<IBinaryInputState> GetTrackedInputsState();
	}
}
