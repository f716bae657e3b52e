/*
 * Keeps one test set object per discovered or manually added device and creates them on the thread
 * that built the controller. DeviceAdded callbacks are filtered by model and then posted through
 * an AsyncOperation to that thread's SynchronizationContext. There each test set is built by the
 * subclass, stored in a dictionary keyed by TestSetId, started with Run and announced through
 * TestSetAdded. The concrete subclass builds a CMEP client, a log reader and an Engine and shares
 * the client and log reader with the TestSet. Dispose must run on the owner thread and releases
 * every stored test set and the device control.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Interfaces.IResourceManagement;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal class TestSetController : TestSetController<ITestSet>, ITestSetController
    {
        public TestSetController(
            IDeviceControl deviceControl,
            IResourceInfoService resourceInfoService,
            TestSetControlOptions? options = null)
            : base(deviceControl, resourceInfoService, options)
        {
        }

        /// <summary>
        /// The net board version read from the device info is passed into the Engine. The same
        /// client and log reader instances go to both the Engine and the TestSet.
        /// </summary>
        protected override IInternalTestSet CreateTestSet(
            TestSetId testSetId,
            IDeviceInfo deviceInfo,
            IDeviceControl control,
            IResourceInfoService resourceInfoService)
        {
            var testSetClient = CreateCmepClient(control, deviceInfo);
            var logReader = control.CreateLogReader(deviceInfo);
            var netBoardVersion = SoftwareVersionHelper.GetNetBoardVersion(deviceInfo);
            var engine = new Engine(testSetId, resourceInfoService, deviceInfo, testSetClient, logReader, netBoardVersion, Options);
            return new TestSet(testSetId, deviceInfo, testSetClient, logReader, engine);
        }
    }

    internal abstract class TestSetController<T> : IDisposable
        where T : ITestSet
    {
        /// <summary>
        /// Keyed by test set type plus serial number. The only writes are TryAdd calls from the
        /// posted handler, while TestSets takes snapshots of the values.
        /// </summary>
        readonly ConcurrentDictionary<TestSetId, T> devices = new ConcurrentDictionary<TestSetId, T>();
        readonly Thread thread;
        readonly AsyncOperation asyncOperation;
        readonly IResourceInfoService resourceInfoService;
        readonly IDeviceControl deviceControl;

        /// <summary>
        /// Volatile so that StartDiscoveryAsync and AddTestSetAsync see a flag set by Dispose,
        /// whether it runs on the owner thread or on the finalizer thread.
        /// </summary>
        volatile bool isDisposed;


        protected TestSetController(
            IDeviceControl deviceControl,
            IResourceInfoService resourceInfoService,
            TestSetControlOptions? options)
        {
            // AsyncOperationManager.CreateOperation captures the current context, and posted
            // device-added work depends on it. Without a context, construction fails with
            // InvalidOperationException.
            if (SynchronizationContext.Current == null)
            {
                throw new InvalidOperationException("A SynchronizationContext must be set when creating the TestSetController.");
            }

            // The constructing thread becomes the owner thread that Dispose and OnTestSetAdded
            // check.
            this.thread = Thread.CurrentThread;
            this.asyncOperation = AsyncOperationManager.CreateOperation(null);
            this.resourceInfoService = resourceInfoService;
            this.Options = options ?? new TestSetControlOptions();
            // A null options argument is replaced by a default instance, and the result is frozen
            // once here.
            this.Options.Freeze();
            this.deviceControl = deviceControl;
            this.deviceControl.DeviceAdded += this.DeviceControlDeviceAdded;
        }

        public TestSetControlOptions Options { get; }

        /// <summary>
        /// Passes false, so the finalizer only sets the disposed flag and leaves the test sets and
        /// device control alone.
        /// </summary>
        ~TestSetController()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Returns a snapshot array, so test sets added later do not appear in a list already
        /// returned.
        /// </summary>
        public IReadOnlyList<T> TestSets => devices.Values.ToArray();
        /// <summary>
        /// This event is triggered on the main thread
        ///
        /// This event is expected to be triggered from the thread that created this class.
        /// </summary>
        public event EventHandler<TestSetAddedEventArgs<T>>? TestSetAdded;

        public async Task<ConnectionResult> StartDiscoveryAsync()
        {
            if (isDisposed)
            {
                throw new ObjectDisposedException(nameof(TestSetController));
            }

            Log.Default.Info("Start Discovery...");
            // With ConfigureAwait(false) the rest may run off the owner thread; it only copies the
            // three error values into a ConnectionResult.
            var status = await deviceControl.StartDiscoveryAsync(Options.DiscoverEthernet, Options.DiscoverUsb).ConfigureAwait(false);
            Log.Default.Info("Discovery started...");
            return new ConnectionResult(status.GeneralError, status.EthError, status.UsbError);
        }

        public void StopDiscovery()
        {
            deviceControl.StopDiscovery();
        }

        public async Task AddTestSetAsync(IPAddress ipAddress)
        {
            if (ipAddress is null)
            {
                throw new ArgumentNullException(nameof(ipAddress));
            }

            if (isDisposed)
            {
                throw new ObjectDisposedException(nameof(TestSetController));
            }

            // This call creates no test set; creation happens only in the DeviceAdded handler. Any
            // failure is wrapped in TestSetConnectException with the original as inner exception.
            try
            {
                await deviceControl.AddDeviceManually(ipAddress.ToString()).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new TestSetConnectException("AddTestSetAsync error", ex);
            }
        }

        public void Dispose()
        {
            ThreadHelper.VerifyAccess(thread);
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                // Each stored value is cast to IInternalTestSet, which holds because values only
                // come from CreateTestSet. Each test set is disposed first, then its log reader,
                // then its client, and the device control is disposed last.
                foreach (var internalTestSet in devices.Values.ToArray().Cast<IInternalTestSet>())
                {
                    internalTestSet.Dispose();
                    internalTestSet.LogReader.Dispose();
                    internalTestSet.TestSetClient.Dispose();
                }
                deviceControl.Dispose();
            }
        }

        private void Dispose(bool isDisposing)
        {
            // The flag makes a second Dispose call do nothing.
            if (!isDisposed)
            {
                isDisposed = true;
                DisposeCore(isDisposing);
            }
        }

        protected virtual void OnTestSetAdded(TestSetAddedEventArgs<T> e)
        {
            ThreadHelper.VerifyAccess(thread);
            this.TestSetAdded?.Invoke(this, e);
        }

        void DeviceControlDeviceAdded(object? sender, GenericEventArgs<IDeviceInfo> e)
        {
            // Devices whose model maps to Unknown are dropped before any work is posted.
            var type = TestSetTypeMapper.FromModel(e.Value.Model);
            if (type == TestSetType.Unknown)
            {
                return;
            }
            Log.Connection.Info("DeviceControlDeviceAdded: " + type + ":" + e.Value.SerialNumber);
            // Posting moves creation to the owner's context, so OnTestSetAdded passes its thread
            // check and the lookup and insert happen on one thread.
            this.asyncOperation.Post(() =>
            {
                var testSetId = CreateTestSetId(e.Value);

                if (devices.ContainsKey(testSetId))
                {
                    // prevent creation of test sets more than once - note that this is just workaround as it happens often
                    // that we receive the same callback 3 times from TSIL.
                    return;
                }

                try
                {
                    // If creation throws, the error is logged and nothing is stored. Run and
                    // TestSetAdded happen only when TryAdd succeeds.
                    var testSet = (IInternalTestSet)this.CreateTestSet(testSetId, e.Value, deviceControl, resourceInfoService);
                    var result = devices.TryAdd(testSetId, (T)testSet);

                    if (result)
                    {
                        testSet.Run();
                        OnTestSetAdded(new TestSetAddedEventArgs<T>((T)testSet));
                    }
                }
                catch (Exception ex)
                {
                    Log.Default.Error(ex, testSetId, "Exception while creating test set");
                }
            });
        }

        protected ICmepClient CreateCmepClient(IDeviceControl control, IDeviceInfo deviceInfo)
        {
            return control.CreateCmepClient(deviceInfo);
        }

        protected ICmeppClient CreateCmeppClient(IDeviceControl control, IDeviceInfo deviceInfo)
        {
            return control.CreateCmeppClient(deviceInfo);
        }

        /// <summary>
        /// Two devices of the same model differ only by serial number in their TestSetId.
        /// </summary>
        private static TestSetId CreateTestSetId(IDeviceInfo deviceInfo)
        {
            return new TestSetId(TestSetTypeMapper.FromModel(deviceInfo.Model), deviceInfo.SerialNumber);
        }

        /// <summary>
        /// Create a test set object. If the test set gets lost before the connection is established CreateTestSet(), every resource must be disposed before returning.
        /// </summary>
        /// <param name="testSetId">the ID of the test set to create</param>
        /// <param name="deviceInfo">DeviceInformation for the device that is about to be created</param>
        /// <param name="control">a <see cref="IDeviceControl"/> instance</param>
        /// <param name="resourceInfoService">a <see cref="IResourceInfoService"/> instance</param>
        /// <returns>a test set</returns>
        protected abstract IInternalTestSet CreateTestSet(TestSetId testSetId, IDeviceInfo deviceInfo, IDeviceControl control, IResourceInfoService resourceInfoService);
    }
}
