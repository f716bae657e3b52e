/*
 * Manages the test sets the application can work with: it keeps an observable list of known test
 * sets and the user's selection, runs network discovery, handles client certificates, and programs
 * the analog outputs of the selected device while a state is executing. Connect and
 * ConnectAndObserve both hand off to RunAsync, and Execute and ExecuteCpol both hand off to
 * ExecuteAsync with a CPOL flag. During execution, execTestSet, channelMap and ExecutingState are
 * shared state. SetAndEnableSystems reads them to program every channel, enable the outputs, mark
 * the device event buffer with one of the signal ids and start output. Demo test sets skip all
 * device calls, and AuxDC state is simulated for them.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Threading;
using Microsoft.AppCenter.Crashes;
using System.Threading.Tasks;
using System.Waf.Applications.Services;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Foundation;
using Velteto.CmcSwift.Domain.PolarityChecks;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.NTsil.Sam;
using Velteto.Quantities;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Interfaces.ITsil;
using Velteto.TestSetControl.NTsil.DnsSDAdapter;
using AuxDCOutputState = Velteto.CmcSwift.Applications.Services.AuxDCOutputState;
using SafetyState = Velteto.CmcSwift.Applications.Services.SafetyState;
using TestSetException = Velteto.CmcSwift.Applications.Services.TestSetException;

namespace Velteto.CmcSwift.Presentation.Services;
#nullable enable

internal partial class TestSetService : Model, ITestSetService
{
    /// <summary>
    /// Each of these is a distinct id written to the device event buffer through
    /// EventBuffer.SignalEvent; SetExecutingState uses injectionOnSignal when it applies a new
    /// state.
    /// </summary>
    private const int binaryOutputChangedSignal = 1;

    private const int injectionOnSignal = 2;
    private const int analogOutputChangedSignal = 3;
    private const int injectionOffSignal = 4;

    private const int injectionOffBinarySignal = 5;

    private const int injectionOffOverloadSignal = 6;

    /// <summary>
    /// Captured in the constructor from the current synchronization context, so the service must be
    /// constructed on a thread that has one; otherwise
    /// TaskScheduler.FromCurrentSynchronizationContext throws.
    /// </summary>
    private readonly TaskScheduler uiScheduler;
    private readonly IAppInfoService appInfoService;
    private readonly ITestSetController testSetController;
    private readonly ObservableCollection<TestSet> availableTestSets;
    /// <summary>
    /// Each entry is a batch of binary output signals paired with their new on/off value.
    /// </summary>
    private readonly Queue<(BinaryOutputSignal, bool)[]> binaryOutputQueue;
    /// <summary>
    /// SetExecutingState enqueues the new state with a null event, which marks a state change that
    /// did not come from the device.
    /// </summary>
    private readonly Queue<(State State, AnalogOutputChangedEventArgs? Event)> analogOutputQueue;
    /// <summary>
    /// Links an analog output signal and a value index within that signal to the device channel
    /// that plays it. SetAndEnableSystems looks up channels by the signal and index pair.
    /// </summary>
    private readonly List<(IAnalogOutputSignal, int, IChannel, ChannelStatus)> channelMap;
    private TestSet? selectedTestSet;
    private bool isDiscoveryRunning;
    private bool isConnecting;
    private bool isConnected;
    /// <summary>
    /// Nullable, so it can stay null when the association status is not known.
    /// </summary>
    private bool? isAssociated;
    private bool isExecuting;
    private bool overload;
    private IReadOnlyList<OverloadStatus> overloadStatusList = [];

    private CancellationTokenSource? cancellationSource;
    /// <summary>
    /// Holds the first failure that led to cancelling an execution; later failures do not overwrite
    /// it.
    /// </summary>
    private Exception? cancellationReason;
    private State? executingState;
    private SafetyState? safetyState;
    private AuxDCState auxDCState;
    /// <summary>
    /// The ignore choices below apply only to the currently selected test set and are cleared when
    /// the selection changes.
    /// </summary>
    private DateTime ignoreGroundWireBreakDate;
    private bool ignoreTaintedFlag;
    private bool ignoreRtcBatteryEmptyFlag;
    private bool ignoreFanCheckFailedFlag;
    private ITestSet? execTestSet;
    private DateTime demoStartTime;

    public Version MinFirmwareVersion { get; } = new Version(2, 68, 7);

    /// <summary>
    /// Initializes a new instance of the <see cref="TestSetService"/> class.
    /// </summary>
    /// <param name="settingsService">The settings service.</param>
    /// <param name="appInfoService">The application info service.</param>
    /// <param name="externalDeviceControl">Optional dependency needed by test framework. Should not be used in
    /// regular programs.</param>
    public TestSetService(ISettingsService settingsService, IAppInfoService appInfoService,
        IExternalDeviceControl? externalDeviceControl = null)
    {
        uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();

        this.appInfoService = appInfoService;

        var settings = settingsService.Get<AppSettings>();
        // An association address is generated only when settings hold none; it is parsed back as a
        // PhysicalAddress just below, so any stored value must be in a form PhysicalAddress.Parse
        // accepts.
        settings.AssociationAddress ??= PhysicalAddressHelper.GetLocalRandomAddress().ToString();

        TestSetControlOptions options = new()
        {
            WatchdogEngineTimeout = 5000,
            SendReceiveTimeout = 25000,
            UploadTimeout = 50000,
            SslClientOptionsCallback = TestSetSecurityService.CreateSslClientOptions,
        };

        options.AssociationHostInfo.MacAddresses = [PhysicalAddress.Parse(settings.AssociationAddress)];

        // Errors raised inside device control are reported to App Center as handled errors instead
        // of being thrown to this service.
        var deviceControl = DeviceControlFactory.Create(
            externalDeviceControl, ex => Crashes.TrackError(ex));

        testSetController = TestSetControllerFactory.Create(
            deviceControl, new TestSetResourceInfo(), options);
        testSetController.TestSetAdded += TestSetControllerTestSetAdded;

        availableTestSets = new ObservableCollection<TestSet>
        {
            TestSetFactory.CreateCmc430(),
            TestSetFactory.CreateCmc356(),
            TestSetFactory.CreateCmc353(),
            TestSetFactory.CreateCmc256Plus(),
        };
        // The read-only wrapper exposes the same collection, so test sets added later by
        // GetOrAddTestSet become visible to consumers.
        AvailableTestSets = new ReadOnlyObservableList<TestSet>(availableTestSets);

        binaryOutputQueue = new Queue<(BinaryOutputSignal, bool)[]>();
        analogOutputQueue = new Queue<(State, AnalogOutputChangedEventArgs?)>();
        channelMap = new List<(IAnalogOutputSignal, int, IChannel, ChannelStatus)>();

        UpdateInternalModeTestSets();
        UpdateDemoModeTestSets();

        // Subscribed only after the initial internal-mode and demo-mode updates have run.
        appInfoService.PropertyChanged += AppInfoServicePropertyChanged;
    }

    /// <inheritdoc/>
    public IReadOnlyObservableList<TestSet> AvailableTestSets { get; }

    /// <inheritdoc/>
    public TestSet? SelectedTestSet
    {
        get
        {
            return selectedTestSet;
        }
        set
        {
            ArgumentNullException.ThrowIfNull(value);
            // Only an actual change resets the ignore choices; assigning the same test set again
            // keeps them.
            if (SetProperty(ref selectedTestSet, value))
            {
                if (!availableTestSets.Contains(value))
                {
                    throw new InvalidOperationException("TestSet must be one of the AvailableTestSets.");
                }
                // Ignore choices made for the previous test set are reset so the new one asks
                // again.
                ignoreGroundWireBreakDate = default;
                ignoreTaintedFlag = ignoreRtcBatteryEmptyFlag = ignoreFanCheckFailedFlag = false;
            }
        }
    }

    /// <inheritdoc/>
    public DomainRoot? Root { get; set; }

    /// <inheritdoc/>
    public bool IsConnecting
    {
        get => isConnecting;
        private set => SetProperty(ref isConnecting, value);
    }

    /// <inheritdoc/>
    public bool IsConnected
    {
        get => isConnected;
        private set => SetProperty(ref isConnected, value);
    }

    /// <inheritdoc/>
    public bool? IsAssociated
    {
        get => isAssociated;
        private set => SetProperty(ref isAssociated, value);
    }

    /// <inheritdoc/>
    public bool IsExecuting
    {
        get => isExecuting;
        private set => SetProperty(ref isExecuting, value);
    }

    /// <inheritdoc/>
    public bool Overload
    {
        get => overload;
        private set => SetProperty(ref overload, value);
    }

    /// <inheritdoc/>
    public IReadOnlyList<OverloadStatus> OverloadStatusList
    {
        get => overloadStatusList;
        private set => SetProperty(ref overloadStatusList, value);
    }

    /// <inheritdoc/>
    public State? ExecutingState
    {
        get => executingState;
        private set
        {
            if (SetProperty(ref executingState, value))
            {
                // IsExecuting is derived here and has no other setter call, so it is true exactly
                // while ExecutingState is non-null.
                IsExecuting = executingState != null;
            }
        }
    }

    /// <inheritdoc/>
    public SafetyState? SafetyState
    {
        get => safetyState;
        private set => SetProperty(ref safetyState, value);
    }

    /// <inheritdoc/>
    public AuxDCState AuxDCState
    {
        get => auxDCState;
        private set => SetProperty(ref auxDCState, value);
    }

    /// <inheritdoc/>
    public TestSet GetOrAddTestSet(TestSet testSet)
    {
        // A test set is identified by type plus serial number. If an equal entry exists, that
        // instance is returned and the passed object is discarded, so callers should use the
        // return value.
        var result = availableTestSets.FirstOrDefault(
            x => x.TestSetType == testSet.TestSetType && x.SerialNumber == testSet.SerialNumber);
        if (result == null)
        {
            result = testSet;
            availableTestSets.Add(testSet);
        }

        return result;
    }

    /// <inheritdoc/>
    public async Task StartDiscovery()
    {
        // Repeated calls while discovery runs are ignored. The flag stays set after success until
        // StopDiscovery clears it, and is cleared on failure so the caller can retry.
        if (isDiscoveryRunning)
            return;

        isDiscoveryRunning = true;

        try
        {
            var result = await testSetController.StartDiscoveryAsync();

            // The general error is checked first, so when both errors are reported only the
            // general one is thrown.
            if (result.GeneralError is { } generalException)
            {
                throw generalException;
            }

            if (result.EthError is { } ethException)
            {
                throw ethException;
            }
        }
        catch
        {
            isDiscoveryRunning = false;
            throw;
        }
    }

    /// <inheritdoc/>
    public void StopDiscovery()
    {
        isDiscoveryRunning = false;
        testSetController.StopDiscovery();
    }

    /// <inheritdoc/>
    public Task Connect(Func<CancellationToken> showAssociate, CancellationToken cancellation)
    {
        // Plain connect does not observe: all event callbacks are no-ops. RunAsync takes the
        // binary input, binary output and analog output callbacks in that order, the reverse of
        // the order ConnectAndObserve receives them in.
        return RunAsync(false, () => { }, showAssociate, _ => { }, _ => { }, _ => { }, cancellation);
    }

    /// <inheritdoc/>
    public Task ConnectAndObserve(Func<CancellationToken> showAssociate, Action started,
        Action<AnalogOutputChangedEvent> analogOutputChanged, Action<BinaryOutputChangedEvent> binaryOutputChanged,
        Action<BinaryInputsChangedEvent> binaryInputsChanged, CancellationToken cancellation)
    {
        return RunAsync(
            true, started, showAssociate, binaryInputsChanged, binaryOutputChanged, analogOutputChanged, cancellation);
    }

    /// <inheritdoc/>
    public async Task RenewClientCertificate(string password, CancellationToken cancellation)
    {
        if (SelectedTestSet is null)
        {
            throw new TestSetException("No test set selected.", TestSetError.Unknown);
        }

        ITestSet testSet = GetTestSet() ?? throw new TestSetException("Test set was not found in the network.", TestSetError.Unknown);
        try
        {
            // IsConnecting stays true while renewal talks to the device and is reset in finally
            // whatever the outcome.
            IsConnecting = true;
            await TestSetSecurityService.RenewClientCertificate(
                testSet.IPAddress ?? throw new TestSetException("Test set does not have an IP address.", TestSetError.Unknown),
                testSet.Model, testSet.SerialNumber, password, cancellation);
        }
        catch (SamException ex) when (ex.Error == SamError.BadPassword)
        {
            throw new TestSetException("Bad password.", TestSetError.SecurityCredentialsBadPassword, ex);
        }
        catch (Exception ex)
        {
            // Every other exception is wrapped as TestSetError.Unknown. This includes cancellation
            // and the missing-IP TestSetException thrown inside the try.
            throw new TestSetException("Unknown error from Sam protocol.", TestSetError.Unknown, ex);
        }
        finally
        {
            IsConnecting = false;
        }
    }

    /// <inheritdoc/>
    public void RemoveClientCertificate()
    {
        if (SelectedTestSet is null)
        {
            throw new TestSetException("No test set selected.", TestSetError.Unknown);
        }

        ITestSet testSet = GetTestSet() ?? throw new TestSetException("Test set was not found in the network.", TestSetError.Unknown);
        // Only the model and serial number are needed, and no device connection is made here.
        TestSetSecurityService.RemoveClientCertificate(testSet.Model, testSet.SerialNumber);
    }

    /// <inheritdoc/>
    public Task Execute(Func<Task<bool>> ignoreGroundWireBreak, Func<Task<bool>> ignoreTainted,
        Func<Task<bool>> ignoreRtcBatteryEmpty, Func<Task<bool>> ignoreFanCheckFailed, Action<OverloadsChangedEvent> overloadsChangedEvent, CancellationToken cancellation)
    {
        // ExecuteAsync takes the ignore callbacks in a different order from this method's
        // parameters; the ground wire break callback comes last.
        return ExecuteAsync(false, cancellation, ignoreTainted, ignoreRtcBatteryEmpty, ignoreFanCheckFailed, ignoreGroundWireBreak, overloadsChangedEvent);
    }

    /// <inheritdoc/>
    public Task ExecuteCpol(Func<Task<bool>> ignoreGroundWireBreak, Func<Task<bool>> ignoreTainted,
        Func<Task<bool>> ignoreRtcBatteryEmpty, Func<Task<bool>> ignoreFanCheckFailed, Action<OverloadsChangedEvent> overloadsChangedEvent, CancellationToken cancellation)
    {
        return ExecuteAsync(true, cancellation, ignoreTainted, ignoreRtcBatteryEmpty, ignoreFanCheckFailed, ignoreGroundWireBreak, overloadsChangedEvent);
    }

    /// <inheritdoc/>
    public async void SetExecutingState(State newState)
    {
        if (ExecutingState is null)
        {
            throw new InvalidOperationException("Executing state can only be changed during execution");
        }
        else
        {
            ExecutingState = newState;
            // The new state is queued for analog output observers before the device is
            // reprogrammed.
            analogOutputQueue.Enqueue((ExecutingState, null));

            try
            {
                // init is false, so the phase mode is left as it is and only the amplitudes,
                // phases and frequency of the new state are sent.
                await SetAndEnableSystems(false, injectionOnSignal);
            }
            catch (Exception ex)
            {
                // Instead of being thrown, a send failure cancels the running execution, which
                // then reports the stored reason.
                cancellationReason ??= new TestSetException("Could not set analog outputs.", TestSetError.Unknown, ex);
                TryCancel(cancellationSource);
            }
        }
    }

    /// <inheritdoc/>
    public async Task SetAuxDC(bool on, double voltage)
    {
        if (IsDemoTestSet(SelectedTestSet))
        {
            // For demo test sets the requested values are echoed back after a short delay and no
            // device is contacted.
            await Task.Delay(250);
            AuxDCState = new AuxDCState(on
                ? AuxDCOutputState.On
                : AuxDCOutputState.Off, voltage);
        }
        else
        {
            try
            {
                var testSet = GetTestSet();
                await testSet.AuxDC.SetValueAsync(on, voltage);

                // The reported state is read back from the device, so a supply that is not armed
                // shows as such even right after switching it on.
                var data = await testSet.AuxDC.GetDataAsync();
                // The device's three states are mapped one to one; any other value is reported as
                // Off.
                AuxDCState = new AuxDCState(
                    data.AuxDCOutputState == Velteto.TestSetControl.BusinessInfrastructure.AuxDCOutputState.On
                        ? AuxDCOutputState.On
                        : (data.AuxDCOutputState == Velteto.TestSetControl.BusinessInfrastructure.AuxDCOutputState.OnButNotArmed
                        ? AuxDCOutputState.OnButNotArmed : AuxDCOutputState.Off), data.Voltage);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (TestSetException)
            {
                throw;
            }
            catch (TestSetDisconnectedException ex)
            {
                // A disconnect is reported with its own error code, and TestSetExceptions and
                // cancellations pass through unchanged.
                throw new TestSetException("AuxDC error: Disconnected", TestSetError.Disconnected, ex);
            }
            catch (Exception ex)
            {
                throw new TestSetException("AuxDC error: Unknown", TestSetError.Unknown, ex);
            }
        }
    }

    /// <summary>
    /// Uses the injection signal only to determine the CPOL output channel.
    /// </summary>
    private IChannel SetCpolOutputChannels(IAnalogOutputSignal signal)
    {
        IAnalogOutputTuple tupleChannels = GetTestSetTuple(signal.Config);

        IChannel result;
        // A three-channel tuple receives one CPOL signal per channel, numbered 1 to 3. An inactive
        // value is sent with amplitude 0 so its channel stays silent, and the first channel is
        // returned as the injection channel.
        if (tupleChannels.Channels.Count == 3)
        {
            result = tupleChannels.Channels[0];
            for (int chIndex = 0; chIndex < tupleChannels.Channels.Count; chIndex++)
            {
                var value = Root.PolarityCheck.Values[chIndex];
                tupleChannels.Channels[chIndex].Signal1.SetCpolSignalForm(chIndex + 1)
                    .SetAmplitude(value.IsActive ? value.Amplitude.Value : 0d)
                    .SetPhase(value.Phase.Value);
            }
        }
        else
        {
            // Any other tuple drives only the signal's own channel, using the first polarity
            // value's amplitude and no phase.
            result = tupleChannels.Channels[signal.ConfigChannelIndex];
            result.Signal1.SetCpolSignalForm().SetAmplitude(Root.PolarityCheck.Values[0].Amplitude.Value);
        }

        return result;
    }

    internal static bool IsSupportedDeviceOption(TestSetType type, string? deviceOptions)
    {
        // Every type except Cmc500 is supported. A Cmc500 needs an option string that starts with
        // one of the listed prefixes, ignoring case; for example "uhx-1" passes, while null or an
        // empty string fails.
        return type != TestSetType.Cmc500
            || (!string.IsNullOrEmpty(deviceOptions)
            && (new[] { "VHX", "UHX", "UHH", "USX", "USH" }).Any(x => deviceOptions.StartsWith(x, StringComparison.OrdinalIgnoreCase)));
    }

    /// <summary>
    /// Sets all signals and optional injection signal.
    /// </summary>
    private Task SetAndEnableSystems(bool init, int signalEvent, bool isCpol = false)
    {
        // Demo test sets have no device, so the programming is skipped and a completed task is
        // returned.
        if (IsDemoTestSet(SelectedTestSet))
        {
            return Task.CompletedTask;
        }
        else
        {
            // channelMap is readonly and set in the constructor, so in practice execTestSet is the
            // check that matters; it is null outside an execution.
            if (execTestSet is null || channelMap is null)
            {
                throw new InvalidOperationException("Must not be called when not executing");
            }

            if (init)
            {
                // On the first programming the phases are sent in absolute mode. The switch to
                // differential comes only after Enable and SignalEvent below, so only this initial
                // step uses absolute phases.
                execTestSet.AnalogOutputs.SetPhaseMode(PhaseMode.Absolute);
            }

            if (isCpol)
            {
                var signal = Root.PolarityCheck.SelectedSignal;
                // The neutral check runs before any channel is set, so an out-of-range neutral
                // throws before the outputs change.
                CheckAndSetNeutral(signal, Root.PolarityCheck.Values.Select(x =>
                    x.ToComplex()).ToArray());

                SetCpolOutputChannels(signal);
            }
            else
            {
                foreach (var v in ExecutingState.AnalogOutputSystemValues)
                {
                    foreach (var t in v.Setting.Outputs)
                    {
                        // All values of an output belong to one signal, so the signal is resolved
                        // from the first value.
                        var signal = v.Setting.GetSignal(t.Values[0]);
                        CheckAndSetNeutral(signal, t.Values.Select(x => x.ToComplex()).ToArray());

                        for (int i = 0; i < t.Values.Count; i++)
                        {
                            var value = t.Values[i];
                            // Value i goes to the channel mapped for this signal and index. First
                            // throws if channelMap has no such entry, and every channel gets the
                            // state's common frequency.
                            channelMap.First(y => y.Item1 == signal && y.Item2 == i).Item3.Signal1.SetSinusSignalForm()
                                .SetAmplitude(value.Amplitude.Value)
                                .SetPhase(value.Phase.Value)
                                .SetFrequency(ExecutingState.Frequency.Value);
                        }
                    }
                }
            }

            execTestSet.AnalogOutputs.Enable();
            // The event marker follows Enable, so the buffer records the point where the new
            // values take effect.
            execTestSet.EventBuffer.SignalEvent(signalEvent);

            if (init)
            {
                execTestSet.AnalogOutputs.SetPhaseMode(PhaseMode.Differential);
            }

            // The returned task completes when the device has accepted the execution;
            // SetExecutingState awaits it to catch failures.
            return execTestSet.AnalogOutputs.ExecuteAsync();
        }

        void CheckAndSetNeutral(IAnalogOutputSignal outputSignal, IReadOnlyList<Complex> values)
        {
            // The neutral is checked only for signals that have an N ratio; others are left
            // unchanged.
            if (outputSignal.NRatio is not null)
            {
                double residualFactor = outputSignal.GetResidualFactor();
                // The neutral is the residual factor times the magnitude of the sum of the first
                // three phasors, so values must hold at least three entries. For example, 1∠0°,
                // 1∠-120° and 1∠120° sum to 0 and give no neutral, while 1∠0° with two zeros gives
                // 1 × residualFactor.
                Complex sum = values[0] + values[1] + values[2];
                double neutralAmplitude = sum.Magnitude * residualFactor;
                if (neutralAmplitude > outputSignal.Config.GetMaxRmsOutput())
                {
                    throw new TestSetException($"The neutral amplitude {neutralAmplitude} is too high.", TestSetError.AmplitudeOfVNOrINOutOfRange);
                }

                if (init)
                {
                    // The residual factor is written to the device tuple only on the first
                    // programming; later state changes only check the limit.
                    GetTestSetTuple(outputSignal.Config).SetResidualFactor(residualFactor);
                }
            }
        }
    }
}
