using System;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Interfaces.IResourceManagement;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    /// <summary>
    /// Owns the connection to one test set and runs queued task items one at a time on a dedicated
    /// dispatcher thread; events are raised on the thread that created the engine.
    /// </summary>
    internal class Engine : DisposableObject, IEngine
    {
        private readonly Thread thread;

        private readonly object isOnlineLock = new object();

        private readonly AsyncOperation asyncOperation;

        private readonly IResourceInfoService resourceInfoService;

        private readonly IDeviceInfo deviceInfo;

        private readonly ICmepClient testSetClient;

        private readonly ILogReader logReader;

        private readonly BlockingCollection<ITaskItem> taskItemQueue;

        private volatile bool isOnline;

        private volatile bool resourceInfoSent;

        private volatile Task goOnlineTask;

        private volatile Task dispatcherTask;

        private volatile CancellationTokenSource dispatcherCancellationTokenSource;

        private IEngineClient engineClient;

        public Engine(
            TestSetId testSetId,
            IResourceInfoService resourceInfoService,
            IDeviceInfo deviceInfo,
            ICmepClient testSetClient,
            ILogReader logReader,
            NetBoardVersion netBoardVersion,
            TestSetControlOptions options)
        {
            // Event raisers check that they run on this thread; events are posted here through
            // asyncOperation.
            this.thread = Thread.CurrentThread;
            this.asyncOperation = AsyncOperationManager.CreateOperation(null);

            this.TestSetId = testSetId;
            this.NetBoardVersion = netBoardVersion;
            this.Options = options;
            this.resourceInfoService = resourceInfoService;
            this.deviceInfo = deviceInfo;
            this.testSetClient = testSetClient;
            this.logReader = logReader;

            this.taskItemQueue = new BlockingCollection<ITaskItem>();
            this.goOnlineTask = Task.CompletedTask;
            this.dispatcherTask = Task.CompletedTask;
            this.dispatcherCancellationTokenSource = new CancellationTokenSource();
        }

        public TestSetId TestSetId { get; }

        public NetBoardVersion NetBoardVersion { get; }

        public event EventHandler Online;

        public event EventHandler Offline;

        public event EventHandler OfflineAsync;

        public event EventHandler GoingOnline;

        public event EventHandler<EngineErrorOccurredEventArgs> ErrorOccurred;

        public event EventHandler<EngineNotificationReceivedEventArgs> NotificationReceivedAsync;

        public bool IsTestSetLoggingEnabled { get; set; }

        public bool IsMobileConnection { get; set; }

        public bool IsOnline
        {
            get { return this.isOnline; }

            private set
            {
                // Locked so that the compare-and-set and the posting of the event stay in order
                // for concurrent online and offline transitions.
                lock (this.isOnlineLock)
                {
                    if (this.isOnline == value)
                    {
                        return;
                    }

                    this.isOnline = value;

                    if (value)
                    {
                        // We post the event to the asynchronous operation in order
                        // to set the Online property for the engine prior to the event
                        // and to avoid deadlocks.
                        this.asyncOperation.Post(() => this.OnOnline(EventArgs.Empty));
                    }
                    else
                    {
                        // We post the event to the asynchronous operation in order
                        // to set the Online property for the engine prior to the event
                        // and to avoid deadlocks.
                        this.asyncOperation.Post(() => this.OnOffline(EventArgs.Empty));
                    }
                }
            }
        }

        public TestSetControlOptions Options { get; }

        public bool ResourceInfoSent
        {
            get { return this.resourceInfoSent; }
            set { this.resourceInfoSent = value; }
        }

        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                // Cancels the dispatcher, then waits for it at most SendReceiveTimeout before the
                // queue is disposed under it.
                this.GoOfflineCore();

                try
                {
                    Task.WhenAny(
                        this.dispatcherTask,
                        Task.Delay(this.Options.SendReceiveTimeout)).GetAwaiter().GetResult();
                }
                catch (OperationCanceledException)
                {
                    // Ignore.
                }

                this.taskItemQueue.Dispose();
            }

            base.OnDispose(disposing);
        }

        public Task GoOnlineAsync(CancellationToken cancellationToken)
        {
            // Repeated calls while online or connecting are no-ops that return a completed task,
            // not the running connect task.
            if (this.IsDisposed || this.IsOnline || !this.goOnlineTask.IsCompleted)
            {
                return Task.CompletedTask;
            }

            this.OnGoingOnline(EventArgs.Empty);
            return this.goOnlineTask = Task.Run(() => this.GoOnlineCore(cancellationToken), cancellationToken);
        }

        private void GoOnlineCore(CancellationToken cancellationToken)
        {
            try
            {
                var client = new EngineClient(
                    this.TestSetId,
                    this.deviceInfo,
                    this.testSetClient,
                    this.logReader,
                    x => this.OnNotificationReceivedAsync(new EngineNotificationReceivedEventArgs(x)),
                    this.NetBoardVersion,
                    this.Options);

                // Client must be null here: GoOfflineCore always clears it, and goOnlineTask
                // prevents overlapping connects.
                if (Interlocked.Exchange(ref this.engineClient, client) != null)
                {
                    throw new InvalidOperationException(
                        "Possible race condition. The engineClient should have been null.");
                }

                client.Connect(this.IsTestSetLoggingEnabled, this.IsMobileConnection, cancellationToken);

                // Each time the TestSet goes online, we need to reset this flag in order to send the ResourceInfo once again.
                this.ResourceInfoSent = false;

                // We just set the property. No events until this method completes.
                this.IsOnline = true;

                // The dispatcher should never run while not online.
                // Therefore, we have this safety net here.
                if (!this.dispatcherTask.IsCompleted)
                {
                    throw new InvalidOperationException(
                        "The Dispatcher is still running and so we must not start a second dispatcher thread.");
                }

                // DenyChildAttach:
                // No task should be able to attach with the dispatcher task.
                // Doing so could result in a deadlock while closing down the dispatcher task
                // or when disposing of the engine.
                this.dispatcherTask = Task.Factory.StartNew(
                    () => this.RunDispatcher(this.dispatcherCancellationTokenSource.Token),
                    CancellationToken.None,
                    TaskCreationOptions.DenyChildAttach | TaskCreationOptions.LongRunning,
                    TaskScheduler.Default);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // Cancellation is rethrown unchanged, without an error event; any other failure is
                // wrapped as NoNetworkConnection and reported.
                this.GoOffline();
                throw;
            }
            catch (Exception exception)
            {
                Log.Default.Error(exception, this.TestSetId, "Could not connect with test set.");
                this.GoOffline();

                TestSetFatalException innerException = new TestSetFatalException(
                    "Could not connect with test set.",
                    exception,
                    EngineErrorCode.NoNetworkConnection);

                this.asyncOperation.Post(
                    state =>
                        {
                            this.OnErrorOccurred(new EngineErrorOccurredEventArgs(innerException));
                        },
                    null);

                throw innerException;
            }
        }

        public void GoOffline()
        {
            if (this.IsDisposed)
            {
                return;
            }

            this.GoOfflineCore();
        }

        private void GoOfflineCore()
        {
            // The old source is canceled after it is swapped out, so only the dispatcher that was
            // started with it stops.
            Interlocked.Exchange(ref this.dispatcherCancellationTokenSource, new CancellationTokenSource()).Cancel();

            var localClient = Interlocked.Exchange(ref this.engineClient, null);
            if (localClient != null)
            {
                localClient.Dispose();
                // Raised synchronously on the calling thread, which may be the dispatcher thread;
                // this is unlike the posted Offline event.
                this.OfflineAsync?.Invoke(this, EventArgs.Empty);
                Log.Default.Info(this.TestSetId, "Engine goes offline.");
            }

            // Runs even when no client existed, so a connect that failed still ends in the offline
            // state.
            this.IsOnline = false;
        }

        public void Enqueue(ITaskItem taskItem)
        {
            // While offline, the item fails immediately with TestSetDisconnectedException instead
            // of waiting in the queue.
            if (!this.IsOnline)
            {
                // Execute it on the caller's thread to prevent the user's continuation
                // from being executed on the UI thread.
                this.ProcessException(taskItem, null);
                return;
            }

            this.taskItemQueue.Add(taskItem);
        }

        private void RunDispatcher(CancellationToken cancellationToken)
        {
            try
            {
                // While loop is legal because Dispose calls GoOfflineCore.
                while (true)
                {
                    // We deliberately don't pass the overload with timeout
                    // because these threads have a very large thread stack.
                    ITaskItem taskItem = this.taskItemQueue.Take(cancellationToken);

                    // Here, we check all conditions for cancellation, right before we potentially
                    // send a command to the test set. This is important in order to support the
                    // cancellation semantics of the connect sequence.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        this.ProcessException(taskItem, null);
                    }

                    cancellationToken.ThrowIfCancellationRequested();

                    try
                    {
                        // Read once so that a concurrent GoOffline cannot null the client between
                        // the check and the call.
                        var client = this.engineClient;
                        if (client == null)
                        {
                            // GoOffline has been called which disposed the client while we were waiting or blocked.
                            this.ProcessException(taskItem, null);
                            break;
                        }

                        var result = taskItem.Function(client);

                        taskItem.TaskCompletionSource.SetResult(result);
                    }
                    catch (DeviceEngineException exception)
                    {
                        Log.Default.Warn(this.TestSetId, "Engine:Dispatcher DeviceEngineException: {0}", exception.Message);
                        this.ProcessException(taskItem, exception);

                        // Only fatal device error codes take the engine offline; other device
                        // errors fail just this item.
                        if (ErrorCodeHelper.IsFatalError(exception.ErrorCode))
                        {
                            this.GoOffline();
                        }
                    }
                    catch (Exception exception)
                    {
                        Log.Default.Warn(this.TestSetId, "Engine:Dispatcher Exception: {0}", exception.Message);
                        this.ProcessException(taskItem, exception);
                        // Any exception that is not a device error is treated as fatal for the
                        // connection.
                        this.GoOffline();
                    }
                }
            }
            catch (Exception)
            {
                // Task.Take() threw an exception due to got offline cancellation.
            }
            finally
            {
                // Cancel all other queued task items. Note that this is an on-going race condition
                // with Enqueue, which means that more task items may be added. The GoOfflineCore
                // which triggered this cancellation is then responsible to call this dispatcher method.
                while (true)
                {
                    if (!this.taskItemQueue.TryTake(out var taskItem))
                    {
                        break;
                    }

                    // Items still queued after shutdown are failed as disconnected, because
                    // IsOnline is false by then.
                    this.ProcessException(taskItem, null);
                }
            }
        }

        /// <summary>
        /// Maps failures: offline or IOException becomes disconnected, null becomes Hardware fatal,
        /// device errors are split by fatality, and any other exception outside the TestSet types
        /// becomes Hardware fatal.
        /// </summary>
        private void ProcessException(ITaskItem taskItem, Exception exception)
        {
            if (!this.IsOnline || exception is IOException)
            {
                exception = new TestSetDisconnectedException(
                    "The TestSet went offline during the execution of a TaskItem.",
                    exception);
            }
            else if (exception == null)

                // It might happen that the DeviceEngine does not communicate any error.
                // ReSharper disable once RedundantNameQualifier
            {
                exception = new TestSetFatalException(
                    "A TestSet fatal error occurred during the execution of a TaskItem.",
                    null,
                    EngineErrorCode.Hardware);
            }
            else if (exception is DeviceEngineException deviceEngineException)

                // ReSharper disable once RedundantNameQualifier
            {
                var engineErrorCode = ErrorCodeHelper.GetEngineErrorCode(deviceEngineException.ErrorCode);

                if (!ErrorCodeHelper.IsFatalError(deviceEngineException.ErrorCode))
                {
                    exception = new TestSetException(
                        deviceEngineException.Message,
                        exception,
                        engineErrorCode);
                }
                else
                {
                    exception = new TestSetFatalException(
                        deviceEngineException.Message,
                        exception,
                        engineErrorCode);
                }
            }
            else if (!(exception is TestSetExceptionBase))
            {
                exception = new TestSetFatalException(
                    exception.Message,
                    exception,
                    EngineErrorCode.Hardware);
            }

            // Complete the task with the exception.
            taskItem.TaskCompletionSource.SetException(exception);

            // Fire the error event on the correct thread.
            this.asyncOperation.Post(
                x => this.OnErrorOccurred(new EngineErrorOccurredEventArgs((Exception)x)),
                exception);
        }

        protected virtual void OnOnline(EventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            ThreadHelper.VerifyAccess(this.thread);

            this.Online?.Invoke(this, e);
        }

        protected virtual void OnOffline(EventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            ThreadHelper.VerifyAccess(this.thread);

            this.Offline?.Invoke(this, e);
        }

        protected virtual void OnGoingOnline(EventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            ThreadHelper.VerifyAccess(this.thread);

            this.GoingOnline?.Invoke(this, e);
        }

        protected virtual void OnErrorOccurred(EngineErrorOccurredEventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            ThreadHelper.VerifyAccess(this.thread);

            this.ErrorOccurred?.Invoke(this, e);
        }

        /// <summary>
        /// Not thread-checked: it is raised directly on whichever thread the engine client reports
        /// the notification from.
        /// </summary>
        protected virtual void OnNotificationReceivedAsync(EngineNotificationReceivedEventArgs e)
        {
            if (this.IsDisposed)
            {
                return;
            }

            // Can be async.
            this.NotificationReceivedAsync?.Invoke(this, e);
        }

        public byte[] GetResourceInfo(int challenge, int variant = 0)
        {
            // The first argument is always passed as 1.
            return this.resourceInfoService.GetResourceInfo(1, challenge, variant);
        }
    }
}
