using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Auxiliary DC output. RequestAsync is expected to run before the output is set or read.
	/// </summary>
	public interface IAuxDC : ITestSetFunctionality
	{
		/// <summary>
		/// Determines if the auxiliary DC output is supported by the device.
		/// </summary>
		/// <returns>True if supported, otherwise false.</returns>
		Task<bool> IsSupportedAsync();

		/// <summary>
		/// Requests the auxiliary DC output.
		/// </summary>
		Task RequestAsync();

		/// <summary>
		/// Sets the value of the auxiliary DC.
		/// </summary>
		/// <param name="isOn">If true, auxiliary DC output is activated.</param>
		/// <param name="voltage">The target voltage of the DC output.</param>
		Task SetValueAsync(bool isOn, double voltage = 0.0);

		/// <summary>
		/// Gets the data of the auxiliary DC.
		/// </summary>
		Task<IAuxDCData> GetDataAsync();
	}

	/// <summary>
	/// Provides the data of the auxiliary DC output.
	/// </summary>
	public interface IAuxDCData
	{
		/// <summary>
		/// Gets the configured voltage (in volts) at the AUX DC output contact.
		/// </summary>
		double Voltage { get; }

		/// <summary>
		/// Gets the state of the AUX DC output.
		/// </summary>
		AuxDCOutputState AuxDCOutputState { get; }
	}
}
