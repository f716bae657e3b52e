/*
 * Contract for an engine bound to one test set. It goes online and offline, raises state, error
 * and notification events, and runs queued task items against an engine client.
 */
using Velteto.TestSetControl.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal interface IEngine : IDisposable
    {
        TestSetId TestSetId { get; }
        NetBoardVersion NetBoardVersion { get; }
        TestSetControlOptions Options { get; }
        bool IsTestSetLoggingEnabled { get; set; }
        bool IsMobileConnection { get; set; }
        bool ResourceInfoSent { get; set; }

        event EventHandler Online;
        event EventHandler Offline;
        event EventHandler OfflineAsync;
        event EventHandler GoingOnline;
        event EventHandler<EngineErrorOccurredEventArgs> ErrorOccurred;
        event EventHandler<EngineNotificationReceivedEventArgs> NotificationReceivedAsync;

        bool IsOnline { get; }

        Task GoOnlineAsync(CancellationToken cancellationToken);
        void GoOffline();
        /// <summary>
        /// Each queued item carries a function that takes an IEngineClient, and a
        /// TaskCompletionSource that receives the function's result.
        /// </summary>
        void Enqueue(ITaskItem taskItem);
        byte[] GetResourceInfo(int challenge, int variant = 0);
    }
}
