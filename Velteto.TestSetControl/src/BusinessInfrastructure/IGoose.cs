using System.Collections.Generic;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
	/// <summary>
	/// Provides the GOOSE-Interface.
	/// </summary>
	public interface IGoose : ITestSetFunctionality
	{
		/// <summary>
		/// Determines if a given configuration is active.
		/// </summary>
		/// <param name="configuration">GOOSE configuration.</param>
		/// <param name="ignoreTestSetMappings">Indicates if the test set <see cref="GooseDataBalance"/> mappings of the specified config
		/// shall be ignored for the decision whether the config is active or not. The default is false</param>
		/// <returns>True if the configuration is active; otherwise false.</returns>
		Task<bool> IsConfigActiveAsync(GooseConfig configuration, bool ignoreTestSetMappings = false);

		/// <summary>
		/// Configure the given GOOSE configurations.
		/// </summary>
		/// <param name="configuration">GOOSE configurations.</param>
		Task ConfigureAsync(GooseConfig configuration);

		/// <summary>
		/// Reserve the GOOSE test set function.
		/// </summary>
		Task RequestAsync();

		/// <summary>
		/// Set GOOSE failures.
		/// </summary>
		/// <param name="gooseFailures">GOOSE failures to be set.</param>
		Task SetGooseFailuresAsync(IReadOnlyList<GooseFailure> gooseFailures);

		/// <summary>
		/// Clear all GOOSE failures.
		/// </summary>
		Task ClearGooseFailuresAsync();
	}
}
