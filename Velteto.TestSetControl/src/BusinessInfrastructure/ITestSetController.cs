using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Controls all test sets.
    /// </summary>
    public interface ITestSetController<T> : IDisposable
        where T : ITestSet
    {
        /// <summary>
        /// Gets the all test sets discovered with the function <see cref="StartDiscoveryAsync"/> and manually added or removed with
        /// function <see cref="AddTestSetAsync(IPAddress)"/>. The collection might change asynchronously during discovering or after an removal.
        /// </summary>
        IReadOnlyList<T> TestSets { get; }

        /// <summary>
        /// Gets the test set controller options.
        /// </summary>
        TestSetControlOptions Options { get; }

        /// <summary>
        /// Searches for test sets at the physical network. Network adapters need to be enabled in settings as well.
        /// </summary>
        /// <returns>ConnectionResult</returns>
        Task<ConnectionResult> StartDiscoveryAsync();

        /// <summary>
        /// Stops the discovery process.
        /// </summary>
        void StopDiscovery();

        /// <summary>
        /// Adds the test set with the give IP address.
        /// </summary>
        /// <param name="ipAddress">The IP address of the test set.</param>
        Task AddTestSetAsync(IPAddress ipAddress);

        /// <summary>
        /// Notify when a test set is added.
        /// </summary>
        event EventHandler<TestSetAddedEventArgs<T>> TestSetAdded;
    }

    /// <summary>
    /// Controls all test sets of the CMEP kind; the form that the factory hands out.
    /// </summary>
    public interface ITestSetController : ITestSetController<ITestSet>
    {
    }
}
