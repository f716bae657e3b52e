using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Interface for EDSI
	/// </summary>
	public interface IEdsi : ITestSetFunctionality
	{
		/// <summary>
		/// Detects all available EDSI devices.
		/// </summary>
		Task RunAsync(System.IProgress<EdsiInfo> edsiChanged);

		/// <summary>
		/// Gets EDSI device info.
		/// </summary>
		/// <param name="port">Port number.</param>
		/// <returns>EDSI device info.</returns>
		Task<EdsiDeviceInfo> GetEdsiDeviceInfoAsync(int port);
	}
}
