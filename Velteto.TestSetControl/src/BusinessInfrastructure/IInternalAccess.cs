using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides a way to access internal members of the test set.
	/// </summary>
	/// <remarks>
	/// This inteface is not part of the TestSetControlAPI.
	/// Do not use this interface in user scope software.
	/// </remarks>
    [EditorBrowsable(EditorBrowsableState.Never)]
	public interface IInternalAccess
	{
		/// <summary>
		/// Executes a single command eventually returning a single response, asynchronously.
		/// </summary>
		/// <param name="command"></param>
		Task<string> ExecAsync(string command);

		/// <summary>
		/// Executes a sequence of commands eventually yielding a sequence of responses see <see cref="Exec(string)"/>,
		/// asynchronously.
		/// </summary>
		/// <param name="commands"></param>
		Task<IReadOnlyList<string>> ExecAsync(IReadOnlyList<string> commands);

		/// <summary>
		/// Uploads settings for a functional block.
		/// </summary>
		/// <param name="dataType">type of data to be uploaded</param>
		/// <param name="data">data to be uploaded</param>
		Task UploadAsync(DataType dataType, byte[] data);

		/// <summary>
		/// Reads (downloads) presently available data from a functional block or a test set device, asynchronously.
		/// </summary>
		/// <param name="dataType">type of data to be downloaded</param>
		Task<byte[]> DownloadAsync(DataType dataType);
	}
}
