using Velteto.TestSetControl.Core;
using System;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Used to execute low level event buffer tasks.
    /// </summary>
    internal interface ITaskItem
    {
        /// <summary>
        /// The function runs with the engine client, and its result completes the
        /// TaskCompletionSource.
        /// </summary>
        Func<IEngineClient, object> Function { get; }
        TaskCompletionSource<object> TaskCompletionSource { get; }
    }
}
