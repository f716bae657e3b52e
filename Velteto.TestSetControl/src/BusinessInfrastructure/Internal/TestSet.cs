/*
 * Represents one test set device and keeps its connection state in step with an IDeviceInfo for
 * discovery and an IEngine for the session. Device-info change events are posted through
 * AsyncOperation into the IsConnected, IsReachable, FriendlyName and IP configuration setters.
 * IsSelected together with IsReachable starts AutoConnect, which needs IsFirmwareCompatible, and
 * the engine's Online, Offline and ErrorOccurred events drive IsOnline, IsGoingOnline and the
 * hardware fault flags. Two polling tasks read status registers and raise ErrorOccurred once for
 * each newly set fault, and the feature objects built in the constructor share one resource
 * command set, polling service, event buffer and command execution.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Velteto.NTsil.Core;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AuxDCFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.CableFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.CircuitBreakerSimulationFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.CTTestFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EdsiFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseMonitoringFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.GooseSniffingFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.PtpSniffingFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SampledValuesSniffingFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    // Public properties and events of this class are threadsafe.

    internal class TestSet : AssociationClient, IInternalTestSet
    {
        private readonly DeviceInformationCommands deviceInformationCommands;
        private readonly StatusPollingService statusPollingService;
        private readonly EventBuffer eventBuffer;
        private readonly Synchronize synchronize;
        private readonly Sequence sequence;
        private readonly AnalogOutputs analogOutputs;
        private string friendlyName;
        private bool isConnected;
        private bool isReachable;
        private bool isTestSetLoggingEnabled;
        private bool isMobileConnection;
        private bool isSelected;
        /// <summary>
        /// Set by OnErrorOccurred when the error is a TestSetFatalException; while true,
        /// reachability alone no longer triggers AutoConnect, and only IsConnected turning false
        /// clears it.
        /// </summary>
        private bool fatalErrorOccurred;
        /// <summary>
        /// Counts AutoConnect attempts made after a fatal error, capped at 3 in the IsReachable
        /// setter, and reset to 0 when IsConnected turns false.
        /// </summary>
        private int reconnectCount;
        private bool isFirmwareCompatible;
        private bool isOnline;
        private TestSetOptions? testSetOptions;
        private string minClientVersion;
        private string firmwareVersion;
        private bool groundWireBreakOccurred;
        private bool isTainted;
        private bool isRtcBatteryEmpty;
        private bool fanCheckFailed;
        /// <summary>
        /// Bit mask of power supply flags already reported through ErrorOccurred, so each flag
        /// raises at most one event per online session; EngineWentOffline resets it to None.
        /// </summary>
        private PowerSupplyErrors occurredPowerSupplyErrors;
        private bool isGoingOnline;

        /// <summary>Occurs when the test set is connected to PC.</summary>
        public event EventHandler Connected;
        /// <summary>Occurs when the test set is disconnected from PC.</summary>
        public event EventHandler Disconnected;
        /// <summary>Occurs when the test set goes online.</summary>
        public event EventHandler Online;
        /// <summary>Occurs when the test set go online failed.</summary>
        public event EventHandler<ErrorOccurredEventArgs> OnlineFailed;
        /// <summary>Occurs when the test set goes offline.</summary>
        public event EventHandler Offline;
        /// <summary><see cref="TestSetManager"/> error occurs on test set</summary>
        public event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;

        public TestSet(TestSetId testSetId, IDeviceInfo deviceInfo, ICmepClient testSetClient, ILogReader logReader, IEngine engine)
            : base(engine)
        {
            TestSetId = testSetId;
            DeviceInfo = deviceInfo;
            TestSetClient = testSetClient;
            LogReader = logReader;
            Engine = engine;

            NicName = deviceInfo.NicName;
            // Not connected, so assume DHCP.
            IPConfiguration = new IPConfiguration();
            // Every configuration stored in IPConfiguration is frozen, here and in UpdateIPConfig.
            IPConfiguration.Freeze();
            // Read once from the model, so it stays fixed for the object's lifetime.
            MinFirmwareVersion = SoftwareVersionHelper.GetMinimumVersion(DeviceInfo.Model);

            deviceInformationCommands = new DeviceInformationCommands(engine);

            // Queries "sys:status?(1)" and hands the reply to InternalErrorsExecuted; its
            // IsEnabled is driven only by the resource lock callback below.
            var internalErrorsPolling = new PollingTask(InternalErrorsExecuted, new[] { "sys:status?(1)" }, 1);

            // The callback gets whether any resource is currently locked, so internal error
            // polling runs only while something holds a resource lock.
            ResourceEngineCommands = new ResourceEngineCommands(engine, anyLockedResource =>
            {
                internalErrorsPolling.IsEnabled = anyLockedResource;
                Log.Default.Trace(testSetId, "TestSet.PollingTask.IsEnabled = {0}", internalErrorsPolling.IsEnabled);
            });

            statusPollingService = new StatusPollingService(engine);
            // Power supply polling is registered only for NET2 and later, decided once from
            // Engine.NetBoardVersion as it stands at construction, and is enabled from the start;
            // the service as a whole is still switched by EngineWentOnline and
            // EngineWentOfflineAsync.
            if (NetBoardVersion >= NetBoardVersion.NET2)
            {
                var powerSupplyErrorsPolling = new PollingTask(PowerSupplyErrorsExecuted, new[] { "sys:status?(14)" }, 1) { IsEnabled = true };
                statusPollingService.RegisterTask(powerSupplyErrorsPolling);
            }
            statusPollingService.RegisterTask(internalErrorsPolling);

            // DeviceInfo events may arrive on any thread; each handler posts its work through
            // AsyncOperation so the setters run on this object's context.
            DeviceInfo.IsAvailableChanged += DeviceInfoIsAvailableChanged;
            DeviceInfo.IsReachableChanged += DeviceInfoIsReachableChanged;
            DeviceInfo.NameChanged += DeviceInfoNameChanged;
            DeviceInfo.IpConfigChanged += DeviceInfoIPConfigChanged;
            Engine.Online += EngineWentOnline;
            Engine.Offline += EngineWentOffline;
            Engine.OfflineAsync += EngineWentOfflineAsync;
            // IsGoingOnline is set here and cleared by EngineWentOnline, EngineWentOffline and
            // OnErrorOccurred.
            Engine.GoingOnline += (sender, args) => { IsGoingOnline = true; };
            Engine.ErrorOccurred += EngineErrorOccurred;

            ConnectionType = ConnectionTypeMapper.FromNicName(DeviceInfo.NicName);
            MacAddress = deviceInfo.HardwareAddress;
            // DeviceOptions is the raw string from the device info; when it parses, TestSetOptions
            // is known before any session, otherwise it stays null and OnPropertyChanged fetches
            // it once this client is associated.
            DeviceOptions = DeviceInfoHelper.GetDeviceOptions(deviceInfo);

            if (BusinessInfrastructure.DeviceOptions.TryParse(DeviceOptions, out var deviceOptions))
            {
                TestSetOptions = DeviceInformationCommands.GetOptions(deviceOptions);
            }

            synchronize = new Synchronize(Engine, ResourceEngineCommands, statusPollingService);
            // Both synchronize objects share the engine, resource commands and polling service
            // with every feature built below.
            ReadOnlySynchronize = new ReadOnlySynchronize(Engine, ResourceEngineCommands, statusPollingService);
            // Runs through the setter, which pushes the value into Engine; this is allowed only
            // because the object is not yet selected.
            IsTestSetLoggingEnabled = true;
            ResourceIdentifier = new ResourceIdentifier(ResourceEngineCommands);
            var commandExecution = new CommandExecution(Engine);
            // eventBuffer has to exist before sequence, BinaryInputs, analogOutputs and
            // CircuitBreakerSimulation, yet it needs analog output information; the Lazy reads the
            // analogOutputs field only on first use, after the assignment further down.
            eventBuffer = new EventBuffer(Engine, ResourceEngineCommands, statusPollingService, commandExecution,
                                          new Lazy<IAnalogOutputsInfoProvider>(() => analogOutputs));
            sequence = new Sequence(Engine, ResourceEngineCommands, statusPollingService, commandExecution, eventBuffer,
                                    synchronize);
            AuxDC = new AuxDC(Engine, ResourceEngineCommands);
            BinaryInputs = new BinaryInputs(Engine, ResourceEngineCommands, eventBuffer);
            // analogOutputs receives this TestSet and the shared sequence, command execution and
            // polling service, and InternalErrorsExecuted later forwards every internal error
            // reading to it.
            analogOutputs = new AnalogOutputs(Engine, this, ResourceEngineCommands, eventBuffer, sequence,
                                              commandExecution, statusPollingService);
            BinaryOutputs = new BinaryOutputs(Engine, ResourceEngineCommands, commandExecution);
            TravelingWave = new TravelingWave(Engine, commandExecution);
            Edsi = new EdsiFunction.Edsi(Engine);
            Cable = new Cable(Engine);
            CircuitBreakerSimulation = new CircuitBreakerSimulation(Engine, eventBuffer, commandExecution);
            // Goose is built after CircuitBreakerSimulation because it takes that instance.
            Goose = new Goose(Engine, ResourceEngineCommands, CircuitBreakerSimulation);
            GooseMonitoring = new GooseMonitoring(Engine);
            GooseSniffing = new GooseSniffing(Engine, ResourceEngineCommands);
            Safety = new Safety(Engine);
            SampledValuesSniffing = new SampledValuesSniffing(Engine, ResourceEngineCommands);
            PtpSniffing = new PtpSniffing(Engine);
            CTTest = new CurrentTransformerTest(Engine, ResourceEngineCommands, statusPollingService);
            InternalAccess = new InternalAccess(Engine);
        }

        public TestSetId TestSetId { get; }

        public ICmepClient TestSetClient { get; }

        public ILogReader LogReader { get; }

        public ConnectionType ConnectionType { get; }

        public IDeviceInfo DeviceInfo { get; }

        public string MacAddress { get; }

        public string DeviceOptions { get; }

        /// <summary>Thread-safe</summary>
        public string FriendlyName
        {
            get => friendlyName;
            // SetProperty returns whether the value changed, which the fault flag setters below
            // rely on.
            private set => SetProperty(ref friendlyName, value);
        }

        /// <summary>Thread-safe</summary>
        public IPAddress IPAddress => IPConfiguration.IPAddress;

        /// <summary>Thread-safe</summary>
        public IPConfiguration IPConfiguration { get; private set; }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool IsConnected
        {
            get => isConnected;
            // On true, UpdateDeviceProperties runs before Connected so handlers already see the
            // firmware version, compatibility and IP configuration. On false, an online session of
            // a selected test set is ended first, then the fatal error state and reconnect counter
            // are reset so the next connection starts clean.
            private set
            {
                if (isConnected != value)
                {
                    Log.Connection.Info(TestSetId, "TestSet:SetIsConnected: {0}", value);
                    isConnected = value;
                    if (isConnected)
                    {
                        UpdateDeviceProperties();
                        OnConnected(EventArgs.Empty);
                    }
                    else
                    {
                        if (IsSelected && IsOnline)
                        {
                            Engine.GoOffline();
                        }
                        fatalErrorOccurred = false;
                        reconnectCount = 0;
                        OnDisconnected(EventArgs.Empty);
                    }
                    RaisePropertyChanged(nameof(IsConnected));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool IsReachable
        {
            get => isReachable;
            // Only a change to reachable acts. A selected set without a fatal error always
            // auto-connects; after a fatal error it retries at most 3 times, e.g. reconnectCount
            // 0, 1 and 2 allow attempts, and at 3 later reachability changes do nothing until
            // IsConnected goes false.
            private set
            {
                if (isReachable != value)
                {
                    Log.Connection.Info(TestSetId, "TestSet:SetIsReachable: {0}", value);
                    isReachable = value;
                    if (isReachable)
                    {
                        if (IsSelected && !fatalErrorOccurred)
                        {
                            AutoConnect();
                        }
                        else if (IsSelected && fatalErrorOccurred && reconnectCount < 3)
                        {
                            reconnectCount += 1;
                            AutoConnect();
                        }
                    }
                    RaisePropertyChanged(nameof(IsReachable));
                }
            }
        }

        public bool IsTestSetLoggingEnabled
        {
            get => isTestSetLoggingEnabled;
            // Changing the value while selected throws, so it must be set before selection;
            // setting the current value is a no-op even when selected.
            set
            {
                if (isTestSetLoggingEnabled != value)
                {
                    if (IsSelected)
                    {
                        throw new InvalidOperationException(
                            $"{nameof(IsTestSetLoggingEnabled)} must not be changed when the test set is selected.");
                    }
                    isTestSetLoggingEnabled = value;
                    Engine.IsTestSetLoggingEnabled = value;
                    RaisePropertyChanged(nameof(IsTestSetLoggingEnabled));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        public bool IsMobileConnection
        {
            get => isMobileConnection;
            // Same rule as IsTestSetLoggingEnabled: change it only while not selected, and the
            // value is forwarded to Engine.
            set
            {
                if (isMobileConnection != value)
                {
                    if (IsSelected)
                    {
                        throw new InvalidOperationException(
                            $"{nameof(IsMobileConnection)} must not be changed when the test set is selected.");
                    }
                    isMobileConnection = value;
                    Engine.IsMobileConnection = value;
                    RaisePropertyChanged(nameof(IsMobileConnection));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool IsSelected
        {
            get => isSelected;
            // Selecting connects right away only if DeviceInfo already reports reachable,
            // otherwise the IsReachable setter connects later; deselecting always calls
            // Engine.GoOffline, whether or not a session is open.
            set
            {
                if (isSelected != value)
                {
                    Log.Connection.Trace(TestSetId, "TestSet:SetIsSelected: {0}. IP: {1}", value, IPAddress?.ToString() ?? "null");
                    isSelected = value;
                    if (isSelected)
                    {
                        if (DeviceInfo.IsReachable)
                        {
                            AutoConnect();
                        }
                    }
                    else
                    {
                        Engine.GoOffline();
                    }
                    RaisePropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public bool IsGoingOnline
        {
            get => isGoingOnline;
            private set
            {
                if (isGoingOnline != value)
                {
                    isGoingOnline = value;
                    Log.Default.Info(TestSetId, "IsGoingOnline: {0}", isGoingOnline);
                    RaisePropertyChanged(nameof(IsGoingOnline));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool IsOnline
        {
            get => isOnline;
            // Set only from the engine's Online and Offline handlers; IsAssociationActive on the
            // base class is updated before the Online or Offline event fires.
            internal set
            {
                if (isOnline != value)
                {
                    Log.Connection.Info(TestSetId, "TestSet:SetIsOnline: {0}", value);
                    isOnline = value;
                    // The test set is ready for communication
                    IsAssociationActive = value;
                    if (isOnline)
                    {
                        OnOnline(EventArgs.Empty);
                    }
                    else
                    {
                        OnOffline(EventArgs.Empty);
                    }
                    RaisePropertyChanged(nameof(IsOnline));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        public bool IsFirmwareCompatible
        {
            get => isFirmwareCompatible;
            private set => SetProperty(ref isFirmwareCompatible, value);
        }

        /// <summary>Thread-safe</summary>
        public TestSetOptions? TestSetOptions
        {
            get => testSetOptions;
            private set => SetProperty(ref testSetOptions, value);
        }

        /// <summary>Thread-safe</summary>
        public string Model => DeviceInfo.Model;
        /// <summary>Thread-safe</summary>
        public TestSetType TestSetType => TestSetId.TestSetType;
        /// <summary>Thread-safe</summary>
        public string SerialNumber => TestSetId.SerialNumber;
        /// <summary>Thread-safe</summary>
        public string NicName { get; }
        /// <summary>Thread-safe</summary>
        public string LicenseTag => TestSetId.SerialNumber + "," + TestSetTypeMapper.ToLicenseString(TestSetId.TestSetType);

        /// <summary>Thread-safe</summary>
        public IResourceIdentifier ResourceIdentifier { get; }

        /// <summary>Thread-safe</summary>
        public string FirmwareVersion
        {
            get => firmwareVersion;
            private set => SetProperty(ref firmwareVersion, value);
        }
        /// <summary>Thread-safe</summary>
        public string MinFirmwareVersion { get; }
        /// <summary>Thread-safe</summary>
        public string MinClientVersion
        {
            get => minClientVersion;
            private set => SetProperty(ref minClientVersion, value);
        }

        /// <summary>Thread-safe</summary>
        public NetBoardVersion NetBoardVersion => Engine.NetBoardVersion;
        /// <summary>Thread-safe</summary>
        public IAuxDC AuxDC { get; }
        /// <summary>Thread-safe</summary>
        public IBinaryInputs BinaryInputs { get; }
        /// <summary>Thread-safe</summary>
        public IAnalogOutputs AnalogOutputs => analogOutputs;
        /// <summary>Thread-safe</summary>
        public ITravelingWave TravelingWave { get; }
        /// <summary>Thread-safe</summary>
        public IEdsi Edsi { get; }
        /// <summary>Thread-safe</summary>
        public ICable Cable { get; }
        /// <summary>Thread-safe</summary>
        public IBinaryOutputs BinaryOutputs { get; }
        /// <summary>Thread-safe</summary>
        public IEventBuffer EventBuffer => eventBuffer;
        /// <summary>Thread-safe</summary>
        public ISafety Safety { get; }
        /// <summary>Thread-safe</summary>
        public ISequence Sequence => sequence;
        /// <summary>Thread-safe</summary>
        public ISynchronize Synchronize => synchronize;
        /// <summary>Thread-safe</summary>
        public IReadOnlySynchronize ReadOnlySynchronize { get; }
        /// <summary>Thread-safe</summary>
        public ICircuitBreakerSimulation CircuitBreakerSimulation { get; }
        /// <summary>Thread-safe</summary>
        public IGoose Goose { get; }
        /// <summary>Thread-safe</summary>
        public IGooseMonitoring GooseMonitoring { get; }
        /// <summary>Thread-safe</summary>
        public IGooseSniffing GooseSniffing { get; }
        /// <summary>Thread-safe</summary>
        public ISampledValuesSniffing SampledValuesSniffing { get; }
        /// <summary>Thread-safe</summary>
        public IPtpSniffing PtpSniffing { get; }
        public ICurrentTransformerTest CTTest { get; }

        /// <summary>Thread-safe</summary>
        public IInternalAccess InternalAccess { get; }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool GroundWireBreakOccurred
        {
            get => groundWireBreakOccurred;
            private set
            {
                // The error is raised only on a false to true change: polling sets true on each
                // cycle while the fault lasts, but SetProperty reports no change after the first,
                // so one event results. The flag and its three siblings below are cleared only by
                // EngineWentOffline.
                bool valueChanged = SetProperty(ref groundWireBreakOccurred, value);
                if (valueChanged && value)
                {
                    OnErrorOccurred(new ErrorOccurredEventArgs(new TestSetPowerSupplyException("No protective earth detected.", null, PowerSupplyErrorCode.NoProtectiveEarthDetected)));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool IsTainted
        {
            get => isTainted;
            private set
            {
                // Set from the internal error polling; same once-per-session reporting as
                // GroundWireBreakOccurred.
                bool valueChanged = SetProperty(ref isTainted, value);
                if (valueChanged && value)
                {
                    OnErrorOccurred(new ErrorOccurredEventArgs(new TestSetException("Unknown change in hardware detected", null, EngineErrorCode.Tainted)));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool IsRtcBatteryEmpty
        {
            get => isRtcBatteryEmpty;
            private set
            {
                // Set from the internal error polling; same once-per-session reporting as
                // GroundWireBreakOccurred.
                bool valueChanged = SetProperty(ref isRtcBatteryEmpty, value);
                if (valueChanged && value)
                {
                    OnErrorOccurred(new ErrorOccurredEventArgs(new TestSetException("Hardware RTC battery is empty", null, EngineErrorCode.RtcBatteryEmpty)));
                }
            }
        }

        /// <summary>Thread-safe</summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        public bool FanCheckFailed
        {
            get => fanCheckFailed;
            private set
            {
                // Set only by ReadHardwareCheck after going online; same once-per-session
                // reporting as GroundWireBreakOccurred.
                bool valueChanged = SetProperty(ref fanCheckFailed, value);
                if (valueChanged && value)
                {
                    OnErrorOccurred(new ErrorOccurredEventArgs(new TestSetException("Fan hardware check failed.", null, EngineErrorCode.FanCheckFailed)));
                }
            }
        }

        protected internal ResourceEngineCommands ResourceEngineCommands { get; }

        internal IEngine Engine { get; }

        /// <summary>
        /// Explicit interface member that passes the association state straight through from
        /// DeviceInfo.
        /// </summary>
        bool IDeviceInfoProvider.IsAssociated => DeviceInfo.IsAssociated;

        /* This thread can be called from non-ui thread*/
        public async Task ConnectAsync(CancellationToken cancellationToken)
        {
            // IsFirmwareCompatible is computed only when the device connects
            // (UpdateDeviceProperties), so calling this earlier always throws.
            if (!IsFirmwareCompatible)
            {
                throw new TestSetConnectException("The firmware is not compatible. Please check the flag prior calling this method");
            }

            try
            {
                // Failures post OnlineFailed and are rethrown to the caller. ReadHardwareCheck is
                // async void and not awaited, so this task completes before the fan check result
                // is known.
                await Engine.GoOnlineAsync(cancellationToken).ConfigureAwait(false);
                ReadHardwareCheck();
            }
            catch (Exception ex)
            {
                RaiseOnlineFailed(ex);
                throw;
            }
        }

        public void Disconnect()
        {
            Engine.GoOffline();
        }

        /// <summary>
        /// Seeds state from DeviceInfo; needed because the handlers only react to later changes.
        /// IsMobileConnection comes first since its setter throws once selected, and IsConnected
        /// comes before IsReachable so IsFirmwareCompatible is computed before a possible
        /// AutoConnect checks it.
        /// </summary>
        public void Run()
        {
            IsMobileConnection = ConnectionTypeMapper.FromNicName(DeviceInfo.NicName) == ConnectionType.Remote;
            IsConnected = DeviceInfo.IsAvailable;
            IsReachable = DeviceInfo.IsReachable;
        }

        public Task SetIPConfigAsync(IPConfiguration newConfig)
        {
            if (newConfig == null)
                throw new ArgumentNullException(nameof(newConfig));
            // The caller's object is frozen here. IPConfiguration is not updated directly; it
            // changes when DeviceInfo raises IpConfigChanged and UpdateIPConfig runs.
            newConfig.Freeze();
            if (newConfig.IsStaticIPAddress)
            {
                Log.Connection.Trace(TestSetId, "TestSet:SetIPConfiguration: {0}", newConfig.IPAddress);
                // Null address, mask or gateway parts are sent as null strings.
                return DeviceInfo.SetIPConfig(new IpConfig()
                {
                    Mode = IpMode.STATIC,
                    Address = newConfig.IPAddress?.ToString(),
                    SubnetMask = newConfig.IPSubnetMask?.ToString(),
                    Gateway = newConfig.IPGatewayAddress?.ToString()
                });
            }
            Log.Connection.Trace(TestSetId, "TestSet:SetIPConfiguration: automatic");
            return DeviceInfo.SetIPConfig(new IpConfig() { Mode = IpMode.DYNAMIC });
        }

        public Task SetFriendlyNameAsync(string name)
        {
            if (name == null)
                throw new ArgumentNullException(nameof(name));
            Log.Connection.Trace(TestSetId, "TestSet:SetFriendlyName: {0}", name);
            // The name goes through SC.SecureString with 100 before being formatted into the
            // command; FriendlyName itself changes only when DeviceInfo raises NameChanged.
            return Engine.EnqueueTask(client => client.Exec(SC.Format("sys:a:name({0})", SC.SecureString(name, 100))));
        }

        public Task IdentifyAsync()
        {
            // Not an async method, so older boards get the exception thrown synchronously rather
            // than as a faulted task.
            if (NetBoardVersion < NetBoardVersion.NET3)
            {
                throw new NotSupportedException("Feature requires NET-3 or later");
            }
            return Engine.EnqueueTask(client => client.Exec("sys:identify"));
        }

        public async Task ResetAsync()
        {
            // The JustKeepConnection resource (count 1) is locked before the reset command is
            // queued, and the reset is sent only after the lock succeeds.
            await ResourceEngineCommands.LockResourcesAsync(this, new[] { new Resource(ResourceGroup.JustKeepConnection, 1) }).ConfigureAwait(false);
            await Engine.EnqueueTask(client => client.Exec("sys:reset")).ConfigureAwait(false);
        }

        /* Event raiser */

        private void EngineErrorOccurred(object sender, EngineErrorOccurredEventArgs e)
        {
            // Engine errors are unwrapped and go through the same path as the local fault errors,
            // so a fatal engine error also sets fatalErrorOccurred.
            OnErrorOccurred(new ErrorOccurredEventArgs(e.Exception));
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void OnConnected(EventArgs e)
        {
            // Each event raiser calls VerifyAccess first, which is why callers from other threads
            // reach these methods through AsyncOperation.Post.
            VerifyAccess();
            Connected?.Invoke(this, e);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void OnDisconnected(EventArgs e)
        {
            VerifyAccess();
            Disconnected?.Invoke(this, e);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void OnOnline(EventArgs e)
        {
            VerifyAccess();
            Online?.Invoke(this, e);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void OnOnlineFailed(ErrorOccurredEventArgs e)
        {
            VerifyAccess();
            OnlineFailed?.Invoke(this, e);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void OnOffline(EventArgs e)
        {
            VerifyAccess();
            Offline?.Invoke(this, e);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        protected virtual void OnErrorOccurred(ErrorOccurredEventArgs e)
        {
            VerifyAccess();
            Log.Default.Warn(TestSetId, "TestSet:OnErrorOccurred: {0}", e.Exception.Message);
            // Any error ends the going-online state, whether or not it is fatal.
            IsGoingOnline = false;
            if ((e.Exception as TestSetFatalException) != null)
            {
                fatalErrorOccurred = true;
            }

            ErrorOccurred?.Invoke(this, e);
        }

        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        protected override async void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.PropertyName == nameof(IsAssociatedToThisClient) && IsAssociatedToThisClient == true)
            {
                // Once the session is established, retrieve the device options
                if (TestSetOptions == null)
                {
                    try
                    {
                        var deviceOptions = await deviceInformationCommands.GetDeviceOptionsAsync();
                        TestSetOptions = deviceOptions;
                    }
                    catch (Exception ex)
                    {
                        Log.Default.Warn("GetDeviceOptionsAsync: {0}", ex);
                    }
                }
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Shutdown")]
        [SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Shutdown")]
        protected override void OnDispose(bool disposing)
        {
            if (disposing)
            {
                Log.Default.Trace(TestSetId, "TestSet:Dispose: {0}", SerialNumber);
                // Engine is disposed after the event buffer that uses it, and the polling service
                // last.
                eventBuffer.Dispose();
                Engine.Dispose();
                statusPollingService.Dispose();
            }
            base.OnDispose(disposing);
        }

        private async void AutoConnect()
        {
            // Both conditions are checked again because reachability and selection changes both
            // lead here. Errors are never rethrown, since this is async void; they surface only as
            // OnlineFailed.
            if (IsSelected && IsFirmwareCompatible)
            {
                Log.Connection.Info(TestSetId, "TestSet:GoOnline");
                try
                {
                    await Engine.GoOnlineAsync(CancellationToken.None).ConfigureAwait(false);
                    ReadHardwareCheck();
                }
                catch (Exception ex)
                {
                    RaiseOnlineFailed(ex);
                }
            }
        }

        private void RaiseOnlineFailed(Exception ex)
        {
            // After ConfigureAwait(false) this may run on a pool thread, so the event is posted to
            // the owning context, where VerifyAccess is satisfied.
            AsyncOperation.Post(() => { OnOnlineFailed(new ErrorOccurredEventArgs(ex)); });
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void UpdateDeviceProperties()
        {
            // firmwareVersion starts null, so the first connect with any reported version computes
            // IsFirmwareCompatible; afterwards it is recomputed only when the version string
            // differs.
            FriendlyName = DeviceInfo.Name;
            if (DeviceInfo.MinClientVersion != MinClientVersion)
            {
                MinClientVersion = DeviceInfo.MinClientVersion;
            }

            if (DeviceInfo.SoftwareVersion != FirmwareVersion)
            {
                FirmwareVersion = DeviceInfo.SoftwareVersion;
                Log.Default.Info(TestSetId, @"Firmware version: {0}.", FirmwareVersion);

                IsFirmwareCompatible = SoftwareVersionHelper.IsVersionCompatible(
                    DeviceInfo.Model, FirmwareVersion, DeviceInfo.MinClientVersion);
                Log.Default.Info(TestSetId, @"Is firmware compatible: {0}.", IsFirmwareCompatible);
            }
            UpdateIPConfig();
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void UpdateIPConfig()
        {
            // Built from the device's current values and swapped in only when not equal to the
            // stored one; both IPConfiguration and the IPAddress derived from it get change
            // notifications.
            var newIPConfiguration = new IPConfiguration(
                DeviceInfo.IpConfig.Mode == IpMode.STATIC,
                DeviceInfo.IpConfig.Address,
                DeviceInfo.IpConfig.SubnetMask,
                DeviceInfo.IpConfig.Gateway);

            if (!newIPConfiguration.Equals(IPConfiguration))
            {
                newIPConfiguration.Freeze();
                IPConfiguration = newIPConfiguration;
                RaisePropertyChanged($"{nameof(IPConfiguration)}");
                RaisePropertyChanged($"{nameof(IPAddress)}");
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void DeviceInfoIsAvailableChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            Log.Connection.Info(TestSetId, "DeviceInfoIsAvailableChanged: {0}", DeviceInfo.IsAvailable);
            // Posted so the IsConnected setter and its Connected or Disconnected event run on the
            // owning context.
            AsyncOperation.Post(() => { IsConnected = DeviceInfo.IsAvailable; });
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void DeviceInfoIsReachableChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            Log.Connection.Info(TestSetId, "DeviceInfoIsReachableChanged: {0}", DeviceInfo.IsReachable);
            // Posted so the IsReachable setter, and any AutoConnect it starts, runs on the owning
            // context.
            AsyncOperation.Post(() => { IsReachable = DeviceInfo.IsReachable; });
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void DeviceInfoNameChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            Log.Connection.Trace(TestSetId, "DeviceInfoNameChanged: {0}", DeviceInfo.Name);
            // Posted so the FriendlyName change notification is raised on the owning context.
            AsyncOperation.Post(() => { FriendlyName = DeviceInfo.Name; });
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void DeviceInfoIPConfigChanged([NotNull] object sender, [NotNull] EventArgs e)
        {
            Log.Connection.Info(TestSetId, "DeviceInfoIpConfigChanged: {0}/{1} - {2}, {3}",
                DeviceInfo.IpConfig.Address,
                DeviceInfo.IpConfig.SubnetMask, DeviceInfo.IpConfig.Gateway, DeviceInfo.IpConfig.Mode);
            // Posted so the IPConfiguration replacement and its notifications happen on the owning
            // context.
            AsyncOperation.Post(UpdateIPConfig);
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void EngineWentOnline([NotNull] object sender, [NotNull] EventArgs e)
        {
            // Polling is switched on before IsOnline raises Online, so status queries run for the
            // whole session.
            statusPollingService.IsEnabled = true;
            IsOnline = true;
            IsGoingOnline = false;
        }

        private void EngineWentOffline([NotNull] object sender, [NotNull] EventArgs e)
        {
            VerifyAccess();
            // Every fault flag and the reported power supply mask are cleared, so a fault that
            // still exists is reported again in the next session. IsOnline is set last, so Offline
            // handlers see the cleared state; polling is stopped separately in
            // EngineWentOfflineAsync.
            IsGoingOnline = false;
            GroundWireBreakOccurred = false;
            IsTainted = false;
            IsRtcBatteryEmpty = false;
            FanCheckFailed = false;
            occurredPowerSupplyErrors = PowerSupplyErrors.None;
            IsOnline = false;
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void EngineWentOfflineAsync([NotNull] object sender, [NotNull] EventArgs e)
        {
            statusPollingService.IsEnabled = false;
        }

        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void InternalErrorsExecuted(IReadOnlyList<string> results)
        {
            // The first field of the first reply is parsed as an unsigned number and read as
            // flags; several flags can be set at once.
            var internalErrors = (InternalErrors)(int)SC.ParseUInt(SC.ParseResult(results[0])[0]);
            if (internalErrors != InternalErrors.None)
            {
                Log.Default.Warn("InternalErrors: {0}", internalErrors);
            }

            // Flags only ever set properties to true here; a fault vanishing from the register
            // does not clear anything before going offline.
            if (internalErrors.HasFlag(InternalErrors.GroundwireBreak))
            {
                GroundWireBreakOccurred = true;
            }
            if (internalErrors.HasFlag(InternalErrors.Tainted))
            {
                IsTainted = true;
            }
            if (internalErrors.HasFlag(InternalErrors.RtcBatterEmpty))
            {
                IsRtcBatteryEmpty = true;
            }

            // Forwarded on every poll, None included.
            analogOutputs.NotifyInternalErrors(internalErrors);
        }

        [SuppressMessage("ReSharper", "SwitchStatementMissingSomeCases")]
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        private void PowerSupplyErrorsExecuted(IReadOnlyList<string> results)
        {
            // Same parsing as InternalErrorsExecuted, applied to the power supply register.
            var powerSupplyErrors = (PowerSupplyErrors)(int)SC.ParseUInt(SC.ParseResult(results[0])[0]);
            if (powerSupplyErrors != PowerSupplyErrors.None)
            {
                Log.Default.Warn("PowerSupplyErrors: {0}", powerSupplyErrors);
            }

            // A missing protective earth is reported through GroundWireBreakOccurred, the same
            // flag the internal error poll sets, so only one event results whichever poll sees it
            // first.
            if (powerSupplyErrors.HasFlag(PowerSupplyErrors.NoProtectiveEarthDetected))
            {
                GroundWireBreakOccurred = true;
            }

            // Each remaining flag maps to its own error code and message and is reported at most
            // once per session by CheckPowerSupplyErrorOccurred.
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.DCLinkCouldNotBeEnabled,
                                          PowerSupplyErrorCode.DCLinkCouldNotBeEnabled, "DC-Link could not be enabled.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.MainsOvervoltage,
                                          PowerSupplyErrorCode.MainsOvervoltage, "Mains voltage is too high.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.MainsUndervoltage,
                                          PowerSupplyErrorCode.MainsUndervoltage, "Mains voltage is too low.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.MainsVoltageDipOrPowerChordUnplugged,
                                          PowerSupplyErrorCode.MainsVoltageDipOrPowerChordUnplugged,
                                          "Mains voltage dip or power chord unplugged.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.TripOfSimulatedFuse,
                                          PowerSupplyErrorCode.TripOfSimulatedFuse, "Trip of simulation fuse.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.PowerSupplyOvertemperature,
                                          PowerSupplyErrorCode.PowerSupplyOvertemperature,
                                          "Power supply overtemperature.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.TooMuchPowerDrawn,
                                          PowerSupplyErrorCode.TooMuchPowerDrawn, "Too much power drawn.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.InternalCommunicationError,
                                          PowerSupplyErrorCode.InternalCommunicationError,
                                          "Internal communication error.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.MoistureDetected,
                                          PowerSupplyErrorCode.MoistureDetected, "Moisture detected in the device.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.InternalError,
                                          PowerSupplyErrorCode.InternalError, "Internal error.");
            CheckPowerSupplyErrorOccurred(powerSupplyErrors, PowerSupplyErrors.EnvironmentalTemperatureOutOfRange,
                                          PowerSupplyErrorCode.EnvironmentalTemperatureOutOfRange,
                                          "Environmental temperature out of range.");
        }

        private async void ReadHardwareCheck()
        {
            // NET1 boards are skipped and FanCheckFailed stays false on them.
            if (NetBoardVersion == NetBoardVersion.NET1)
            {
                return;
            }

            try
            {
                // The last hardware self-test result is queried; if any parsed field equals "fan"
                // exactly (ordinal, case-sensitive), the fan failure is set on the owning context.
                var results = SC.ParseResult(await Engine.EnqueueTask(c => c.Exec("sys:test?(last)"))
                                                         .ConfigureAwait(false));
                if (results.Contains("fan", StringComparer.Ordinal))
                {
                    AsyncOperation.Post(() => { FanCheckFailed = true; });
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, since nothing awaits this async void method.
                Log.Default.Error(ex, Engine.TestSetId, "ReadHardwareCheck");
            }
        }

        private void CheckPowerSupplyErrorOccurred(
            PowerSupplyErrors powerSupplyErrors, PowerSupplyErrors flag, PowerSupplyErrorCode errorCode,
            string message)
        {
            // Example: the first poll with MainsOvervoltage adds that flag to the mask and raises
            // one error; later polls with the same flag raise nothing, even if the flag drops and
            // returns, until EngineWentOffline resets the mask.
            if (powerSupplyErrors.HasFlag(flag) && !occurredPowerSupplyErrors.HasFlag(flag))
            {
                occurredPowerSupplyErrors |= flag;
                OnErrorOccurred(new ErrorOccurredEventArgs(new TestSetPowerSupplyException(message, null, errorCode)));
            }
        }
    }
}
