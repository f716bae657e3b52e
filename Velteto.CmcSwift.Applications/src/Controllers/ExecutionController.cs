/*
 * Coordinates a test set session for the UI. It exposes commands to connect (optionally observing
 * and recording events), run an execution in one of two modes, stop, disconnect and switch the
 * AuxDC output, and hands each of them to ITestSetService. The shared state is three cancellation
 * sources, for connection, execution and association. Stop cancels only execution, while
 * Disconnect cancels all three; Disconnect also runs on app shutdown, on navigation to a view that
 * is not IExecutionAware, and on fall detection during execution. Callbacks given to the service
 * turn test set notifications into cause and effect events on Root.TestResult, and property-change
 * handlers refresh command availability. Root must be assigned once before the connect, Cpol and
 * AuxDC paths run, because they dereference it without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Foundation;
using Velteto.CmcSwift.Domain.PolarityChecks;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestResults;
using Velteto.DomainComposition;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.Controllers;

internal class ExecutionController : IExecutionService
{
    #region Private fields

    private readonly SecurityController securityController;
    private readonly ITestSetService testSetService;
    private readonly INavigationService navigationService;
    private readonly ISystemService systemService;
    private readonly IMessageService messageService;
    private readonly IAppInfoService appInfoService;

    /// <summary>
    /// Built in the constructor as a wrapper around the injected lazy, so the injected view model
    /// is not resolved until the first navigation to the associate page.
    /// </summary>
    private readonly Lazy<AssociateViewModel> associateViewModel;
    private readonly AsyncDelegateCommand executeCpolCommand;
    private readonly AsyncDelegateCommand activateAuxDCCommand;
    private readonly AsyncDelegateCommand deactivateAuxDCCommand;

    /// <summary>
    /// Assigned once through the Root setter and read by the command handlers and event handlers
    /// below.
    /// </summary>
    private DomainRoot? root;

    /// <summary>
    /// Replaced with a fresh source at the start of each Connect call. Disconnect cancels it, and
    /// the binary input event limit checks whether it is still uncancelled.
    /// </summary>
    private CancellationTokenSource? connectionSource;
    /// <summary>
    /// Replaced at the start of each ExecuteCore call. Stop and Disconnect cancel it, which
    /// surfaces as an OperationCanceledException that ExecuteCore swallows.
    /// </summary>
    private CancellationTokenSource? executionSource;
    /// <summary>
    /// Created inside the association callback that is handed to the test set service. It is
    /// cancelled by Disconnect, and also on navigation away from the associate view while the test
    /// set is not yet associated.
    /// </summary>
    private CancellationTokenSource? associateTokenSource;

    #endregion

    #region Constructors

    public ExecutionController(SecurityController securityController, ITestSetService testSetService, IAppLifecycle appLifecycle,  INavigationService navigationService, ISystemService systemService, IMessageService messageService, IAppInfoService appInfoService, Lazy<AssociateViewModel> associateViewModel)
    {
        this.securityController = securityController;
        this.testSetService = testSetService;
        this.navigationService = navigationService;
        this.systemService = systemService;
        this.messageService = messageService;
        this.appInfoService = appInfoService;

        // InitializeViewModel returns its argument unchanged, so this only defers reading
        // associateViewModel.Value until the associate page is first shown.
        this.associateViewModel = new Lazy<AssociateViewModel>(() => InitializeViewModel(associateViewModel.Value));

        ConnectCommand = new AsyncDelegateCommand(() => Connect(observe: false));
        ConnectAndObserveCommand = new AsyncDelegateCommand(() => Connect(observe: true));
        DisconnectCommand = new DelegateCommand(Disconnect);
        ExecuteCommand = new AsyncDelegateCommand(ExecuteState);
        // Cpol and the two AuxDC commands have CanExecute predicates, so they are kept as fields
        // and re-evaluated from the property-change handlers below.
        executeCpolCommand = new AsyncDelegateCommand(ExecuteCpol, CanExecuteCpol);
        StopCommand = new DelegateCommand(Stop);
        activateAuxDCCommand = new AsyncDelegateCommand(() => SetAuxDC(on: true), CanActivateAuxDC);
        deactivateAuxDCCommand = new AsyncDelegateCommand(() => SetAuxDC(on: false), CanDeactivateAuxDC);

        // These three subscriptions let app shutdown and navigation trigger Disconnect. Test set
        // property changes reset binary input states and refresh AuxDC command availability.
        appLifecycle.AppStopped += OnAppStopped;
        navigationService.NavigationCompleted += NavigationCompleted;
        testSetService.PropertyChanged += TestSetServicePropertyChanged;
    }

    #endregion

    #region IExecutionService members

    public DomainRoot? Root
    {
        get => root;
        set
        {
            // Only one assignment is accepted. A second assignment throws, so the handlers
            // subscribed below are never attached twice.
            if (root is not null)
                throw new InvalidOperationException("Root already set");
            root = value;

            // The three subscriptions re-evaluate the Cpol command when the selected signal
            // changes, re-evaluate AuxDC activation when the voltage changes, and log every event
            // appended to the test result.
            root!.PolarityCheck.PropertyChanged += PolarityCheckPropertyChanged;
            root.TestSetConfig.AuxDCVoltage.PropertyChanged += AuxDCVoltagePropertyChanged;
            root.TestResult.EventList.CollectionChanged += EventListCollectionChanged;
        }
    }

    public ICommand ConnectCommand { get; }
    public ICommand ConnectAndObserveCommand { get; }
    public ICommand DisconnectCommand { get; }
    public ICommand ExecuteCommand { get; }
    public ICommand ExecuteCpolCommand => executeCpolCommand;
    public ICommand StopCommand { get; }
    public ICommand ActivateAuxDCCommand => activateAuxDCCommand;
    public ICommand DeactivateAuxDCCommand => deactivateAuxDCCommand;
    /// <summary>
    /// Set from outside after construction. The connect and execute error paths call it with a
    /// null-forgiving operator when the user picks "choose test set" in the connection-failed
    /// alert.
    /// </summary>
    public ICommand? ShowChooseTestSetCommand { get; internal set; }

    #endregion

    #region Private methods for commands

    private async Task Connect(bool observe)
    {
        // Connecting is refused only when validation fails and GetExecutionErrors also returns at
        // least one error. If validation fails but that list is empty, the method falls through
        // and connects anyway.
        if (!Root!.ValidateWithChildren())
        {
            var errors = Root.GetExecutionErrors();
            if (errors.Any())
            {
                // Each error is logged as "[source]: error, ParentType.Property". A quantity
                // source uses its FullDisplayText, and any other source uses ToString().
                Log.Default.Warn(
                    "Cannot connect - validation errors: {0}",
                    string.Join(" ", errors.Select<ErrorItem, string>(x =>
                       $"[{(x.Source is QuantityBase quantity ? quantity.FullDisplayText : x.Source.ToString())}]: {x.Error}, {x.Parent?.GetType().Name}.{x.PropertyName}")));

                await this.messageService.DisplayAlert(Resources.ValuesAreInvalidTitle, Resources.CannotConnectValidationErrorsText, Resources.Close);
                return;
            }
        }

        Telemetry.TrackEvent("Connect", ("Observe", observe.ToString()));

        // Observing records a fresh event timeline, so previous results are cleared before
        // connecting.
        if (observe)
            Root.TestResult.Clear();

        // default(DateTime) is DateTime.MinValue. The finally block compares against MinValue to
        // tell whether an error occurred.
        DateTime errorTime = default;
        // Captured by the binary input callback and kept for the whole connection, so the count
        // checked there accumulates across every callback invocation.
        var binaryInputEvents = new List<BinaryInputEvent>();

        try
        {
            // A new source is swapped in for each attempt. The previous one is not cancelled here.
            Interlocked.Exchange(ref connectionSource, new CancellationTokenSource());

            if (observe)
            {
                await this.testSetService.ConnectAndObserve(
                   () =>
                   {
                        // First callback: creates the association token, opens the associate page,
                        // and returns the token to the service so that leaving the page can cancel
                        // association.
                        associateTokenSource = new CancellationTokenSource();
                        // Start the associate page.
                        navigationService.Navigate(associateViewModel.Value);
                        return associateTokenSource.Token;
                   },
                   () =>
                   {
                        // Second callback: records the Start cause event at time zero, which
                        // anchors the timeline that the finally block closes with StartEnd.
                        Root.TestResult.AddCauseEvent(TimeSpan.Zero, EventItemType.Start, Resources.EventStart, "", serviceMenuEvent: false);
                   },
                   (e) =>
                   {
                        EventItemType eventItemType;
                        string displayText;
                        // Maps the analog output change kind to an event type and label. Any kind
                        // not listed, such as Value, falls to the default branch.
                        switch (e.ChangedType)
                        {
                            case AnalogOutputChangedType.On:
                                eventItemType = EventItemType.AnalogOutputOn;
                                // The label ends in the state's 1-based position: the first state
                                // (index 0) shows as "... 1". If IndexOf does not find the state
                                // it returns -1, and the label shows 0.
                                displayText = string.Join(" ", Resources.EventOnState, Root.Sequence.States.IndexOf(e.State!) + 1);
                                break;

                            case AnalogOutputChangedType.Off:
                                eventItemType = EventItemType.AnalogOffOff;
                                displayText = Resources.EventOff;
                                break;

                            case AnalogOutputChangedType.OffOnBinaryTrigger:
                                eventItemType = EventItemType.BinaryOutputAnalogOutputTrigger;
                                displayText = Resources.EventOffOnBinaryTrigger;
                                break;

                            case AnalogOutputChangedType.OffOnOverloadTrigger:
                                eventItemType = EventItemType.OverloadTrigger;
                                displayText = Resources.EventOffOnOverloadTrigger;
                                break;

                            default:
                                eventItemType = EventItemType.OperatorInput;
                                // Joins the analog output system's display text, when the service
                                // locator resolves one for e.Info.Source, with e.Info.Name, and
                                // skips whichever is null. Without Info the label is empty.
                                displayText = e.Info is not null
                                    ? string.Join(" ", new[]
                                        {
                                            ServiceLocator.TryGet<Domain.TestSystems.AnalogOutputSystem>(e.Info.Source) is { } analogOutputSystem ? Services.DisplayHelper.ToDisplay(analogOutputSystem) : null,
                                            e.Info.Name
                                        }.WhereNotNull())
                                    : "";
                                break;
                        }

                        // An event is flagged as a service-menu event only for a Value change that
                        // carries a new value but no new mode.
                        var serviceMenuEvent = e.ChangedType == AnalogOutputChangedType.Value && e.Info?.NewValue is not null && e.Info.NewMode is null;
                        // The event value prefers the new mode, then the new value's display text,
                        // then an empty string.
                        var value = e.Info is not null ? e.Info.NewMode ?? e.Info.NewValue?.FullDisplayText ?? "" : "";
                        Root.TestResult.AddCauseEvent(e.Timestamp, eventItemType, displayText, value, serviceMenuEvent);
                   },
                   (e) =>
                   {
                        // An unnamed output falls back to the generic binary output label. The
                        // text has the form "index: name".
                        var eventName = string.IsNullOrEmpty(e.Output.Name) ? Resources.EventBinaryOutput : e.Output.Name;
                        Root.TestResult.AddCauseEvent(e.Timestamp, e.IsClosed ? EventItemType.BinaryOutputClose : EventItemType.BinaryOutputOpen, $"{e.Output.Config.Index}: {eventName}", "", serviceMenuEvent: false);
                    },
                    async (e) =>
                    {
                        foreach (var binaryInput in e.Events)
                        {
                            // The input's closed state is always updated, but only events with a
                            // positive timestamp are recorded and counted toward the limit.
                            binaryInput.Input.IsClosed = binaryInput.IsClosed;
                            var binaryInputName = string.IsNullOrEmpty(binaryInput.Input.Name) ? "" : binaryInput.Input.Name;
                            if (binaryInput.Timestamp > TimeSpan.Zero)
                            {
                                Root.TestResult.AddEffectEvent(binaryInput.Timestamp, binaryInput.IsClosed ? EventItemType.BinaryInputClose : EventItemType.BinaryInputOpen, $"{binaryInput.Input.Config.Index}: {binaryInputName}", "");
                                binaryInputEvents.Add(binaryInput);
                            }
                        }

                        // With more than 40 events, the newest event is compared with the one 40
                        // positions earlier. For example, with 41 events, indexes 40 and 0 are
                        // compared, and if those 41 events span under one second the limit trips.
                        // More than 500 events in total also trips it.
                        var binaryInputEventsCount = binaryInputEvents.Count;
                        if (connectionSource?.IsCancellationRequested == false // limit only possible when connected (i.e. from "Execute")
                            && !appInfoService.DisableBinaryInputEventsLimit
                            && ((binaryInputEventsCount > 40 // special check for 40+ events in 1 second
                                && binaryInputEvents[binaryInputEventsCount - 1].Timestamp - binaryInputEvents[binaryInputEventsCount - 1 - 40].Timestamp < TimeSpan.FromSeconds(1))
                                || binaryInputEventsCount > 500))
                        {
                            // Too many recorded binary input events: show error and disconnect.
                            Disconnect();
                            // Disconnect runs first, so the connection is already being cancelled
                            // when the alert appears.
                            await this.messageService.DisplayAlert(Resources.TooManyBinaryInputEventsTitle, Resources.TooManyBinaryInputEventsText, Resources.Close);
                        }
                    },
                    connectionSource!.Token);
            }
            else
            {
                // A plain connect passes only the association callback, so no events are recorded
                // and no Start or StartEnd pair is written.
                await this.testSetService.Connect(
                   () =>
                   {
                        associateTokenSource = new CancellationTokenSource();
                        // Start the associate page.
                        navigationService.Navigate(associateViewModel.Value);
                        return associateTokenSource.Token;
                   },
                   connectionSource!.Token);
            }
        }
        catch (OperationCanceledException) // cancelled by user (Stop or Disconnect)
        {
        }
        catch (TestSetException ex)
        {
            // Recording the error time makes the finally block end the timeline at the failure and
            // mark the end event as an error.
            errorTime = DateTime.Now;
            Log.Default.TrackError(ex, "Connect/Observe error");
            if (ex.Error == TestSetError.IncompatibleFirmwareVersion)
            {
                await this.messageService.DisplayAlert(Resources.IncompatibleFirmwareVersionTitle, Resources.IncompatibleFirmwareVersionText, testSetService.MinFirmwareVersion, Resources.Close);
            }
            else if (ex.Error == TestSetError.ConnectFails)
            {
                // DisplayAlert returns true for the first button (choose test set), which opens
                // the test set chooser.
                if (await this.messageService.DisplayAlert(Resources.ConnectionFailedTitle, Resources.ConnectionFailedText, Resources.ChooseTestSet, Resources.Close))
                    ShowChooseTestSetCommand!.Execute(default);
            }
            else if (ex.Error == TestSetError.ResourceNotAvailable)
            {
                await this.messageService.DisplayAlert(Resources.TestSetAlreadyInUseTitle, Resources.TestSetAlreadyInUseText, Resources.Close);
            }
            else if (ex.Error == TestSetError.LicenseError)
            {
                await this.messageService.DisplayAlert(Resources.LicenseErrorTitle, Resources.LicenseErrorText, Resources.Close);
            }
            else if (ex.Error == TestSetError.SafetyIssueUnconfirmed)
            {
                await this.messageService.DisplayAlert(Resources.SafetyIssueUnconfirmedTitle, Resources.SafetyIssueUnconfirmedText, Resources.Close);
            }
            else if (ex.Error == TestSetError.SafetyIssueFailSafe)
            {
                await this.messageService.DisplayAlert(Resources.SafetyIssueFailSafeTitle, Resources.SafetyIssueFailSafeText, Resources.Close);
            }
            else if (ex.Error == TestSetError.AssociationFailed)
            {
                // The alert waits until the associate page has finished navigating back, so it is
                // shown on the page the user returns to.
                await associateViewModel.Value.AutoNavigateBackTask;
                await this.messageService.DisplayAlert(Resources.AssociateErrorTitle, Resources.AssociateErrorText, Resources.Close);
            }
            else if (ex.Error == TestSetError.BinaryInputsNominalVoltageOutOfRange)
            {
                await this.messageService.DisplayAlert(Resources.BinaryInputsNominalVoltageErrorTitle, Resources.BinaryInputsNominalVoltageErrorText, Resources.Close);
            }
            else if (ex.Error == TestSetError.SecurityCredentialsInvalid)
            {
                // The command that started this attempt is passed along, matching the observe
                // flag.
                securityController.ShowSecurityCredentialsInvalidView(observe ? ConnectAndObserveCommand : ConnectCommand);
            }
            else if (ex.Error == TestSetError.SecurityLevel2Expected)
            {
                securityController.ShowSecurityLevel2ExpectedView(observe ? ConnectAndObserveCommand : ConnectCommand);
            }
            else
            {
                // Unexpected TestSetException
                await this.messageService.DisplayAlert(Resources.UnknownErrorTitle, Resources.UnknownErrorText, Resources.Close);
            }
        }
        catch (Exception exc)
        {
            // Other exceptions are only logged and timestamped. No alert is shown, but the
            // timeline still gets an error end event when observing.
            errorTime = DateTime.Now;
            Log.Default.TrackError(exc, "Connect error");
        }
        finally
        {
            // Add an end event to close the timeline for the start event.
            var lastTimestamp = errorTime != DateTime.MinValue ? errorTime : DateTime.Now;
            // The end event's offset is measured from TestResult.Date. If Date is null,
            // GetValueOrDefault yields DateTime.MinValue.
            var startTimestamp = Root.TestResult.Date.GetValueOrDefault();
            if (observe)
            {
                // This runs only when observing, including after cancellation. In that case
                // errorTime is still MinValue, so the end event carries no error text.
                Root.TestResult.AddCauseEvent(lastTimestamp - startTimestamp, EventItemType.StartEnd, Resources.EventStop, errorTime != DateTime.MinValue ? Resources.EventError : "", serviceMenuEvent: false);
            }
        }
    }

    private void Disconnect()
    {
        // Cancels association first, then execution, then the connection. Any of these may still
        // be null if the matching operation never started.
        associateTokenSource?.Cancel();
        executionSource?.Cancel();
        connectionSource?.Cancel();
    }

    private Task ExecuteState() => ExecuteCore(ExecutionMode.ExecuteState);
    /// <summary>
    /// The Cpol command is enabled only once a polarity-check signal is selected.
    /// PolarityCheckPropertyChanged re-triggers this check.
    /// </summary>
    private bool CanExecuteCpol() => Root!.PolarityCheck.SelectedSignal is not null;
    private Task ExecuteCpol() => ExecuteCore(ExecutionMode.ExecuteCpol);

    private async Task ExecuteCore(ExecutionMode mode)
    {
        Telemetry.TrackEvent("Execute", ("Mode", mode.ToString()));

        // Shared by the overload callback across one execution. The first overload notification
        // records only active overloads, and later ones also record overloads that became
        // inactive.
        var firstOverloadEvent = true;
        try
        {
            // Keeps the screen on, vibrates and starts fall monitoring for the duration of the
            // execution. The finally block reverses all of this whichever way the execution ends.
            systemService.KeepScreenOn(true);
            systemService.Vibrate();
            systemService.AccelerometerDeviceFallenDetected += OnAccelerometerDeviceFallenDetected;
            systemService.StartAccelerometerMonitor();
            Interlocked.Exchange(ref executionSource, new CancellationTokenSource());

            if (mode == ExecutionMode.ExecuteState)
            {
                // Each of the four warning callbacks returns the alert's result: true for "ignore
                // and continue", false for "abort execution".
                await this.testSetService.Execute(
                    // GroundWireBroken
                    async () => await this.messageService.DisplayAlert(Resources.GroundWireBrokenTitle, Resources.GroundWireBrokenText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // DUTHighCurrentCheck
                    async () => await this.messageService.DisplayAlert(Resources.TestSetTaintedTitle, Resources.TestSetTaintedText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // RTCBatteryEmpty
                    async () => await this.messageService.DisplayAlert(Resources.RtcBatteryEmptyTitle, Resources.RtcBatteryEmptyText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // FanCheckFailed
                    async () => await this.messageService.DisplayAlert(Resources.FanCheckFailedTitle, Resources.FanCheckFailedText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // Overloads
                    e =>
                    {
                        var firstOverload = firstOverloadEvent;
                        firstOverloadEvent = false;

                        // The offset is measured from the test result date. If Date is null, the
                        // nullable difference is null and becomes TimeSpan.Zero.
                        var timestamp = (DateTime.Now - Root!.TestResult.Date).GetValueOrDefault();
                        AddOverloadEvents(e.Overloads.Where(x => x.IsActive), EventItemType.OverloadActive, "");
                        if (!firstOverload)
                            AddOverloadEvents(e.Overloads.Where(x => !x.IsActive), EventItemType.OverloadNotActive, "");

                        void AddOverloadEvents(IEnumerable<OverloadStatus> overloads, EventItemType eventItemType, string value)
                        {
                            // Overloads are grouped by signal, so one event lists all affected
                            // channels of that signal, comma-separated, after the signal's display
                            // text.
                            foreach (var overload in overloads.GroupBy(x => x.Signal))
                            {
                                Root.TestResult.AddEffectEvent(timestamp, eventItemType, string.Concat(DisplayHelper.ToDisplay(overload.Key), " ", string.Join(", ", overload.Select(y => DisplayHelper.ChannelToDisplay(overload.Key.SignalType, overload.Key.ChannelsCount, y.ChannelIndex)))), value);
                            }
                        }
                    },
                    executionSource!.Token);
            }
            else if (mode == ExecutionMode.ExecuteCpol)
            {
                // Same callbacks and overload bookkeeping as the state execution, but the
                // execution goes through ExecuteCpol.
                await this.testSetService.ExecuteCpol(
                    // GroundWireBroken
                    async () => await this.messageService.DisplayAlert(Resources.GroundWireBrokenTitle, Resources.GroundWireBrokenText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // DUTHighCurrentCheck
                    async () => await this.messageService.DisplayAlert(Resources.TestSetTaintedTitle, Resources.TestSetTaintedText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // RTCBatteryEmpty
                    async () => await this.messageService.DisplayAlert(Resources.RtcBatteryEmptyTitle, Resources.RtcBatteryEmptyText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // FanCheckFailed
                    async () => await this.messageService.DisplayAlert(Resources.FanCheckFailedTitle, Resources.FanCheckFailedText, Resources.IgnoreAndContinue, Resources.AbortExecution),
                    // Overloads
                    e =>
                    {
                        var firstOverload = firstOverloadEvent;
                        firstOverloadEvent = false;

                        var timestamp = (DateTime.Now - Root!.TestResult.Date).GetValueOrDefault();
                        AddOverloadEvents(e.Overloads.Where(x => x.IsActive), EventItemType.OverloadActive, "");
                        if (!firstOverload)
                            AddOverloadEvents(e.Overloads.Where(x => !x.IsActive), EventItemType.OverloadNotActive, "");

                        void AddOverloadEvents(IEnumerable<OverloadStatus> overloads, EventItemType eventItemType, string value)
                        {
                            foreach (var overload in overloads.GroupBy(x => x.Signal))
                            {
                                Root.TestResult.AddEffectEvent(timestamp, eventItemType, string.Concat(DisplayHelper.ToDisplay(overload.Key), " ", string.Join(", ", overload.Select(y => DisplayHelper.ChannelToDisplay(overload.Key.SignalType, overload.Key.ChannelsCount, y.ChannelIndex)))), value);
                            }
                        }
                    },
                    executionSource!.Token);
            }
        }
        catch (OperationCanceledException) // cancelled by user (Stop or Disconnect)
        {
        }
        catch (TestSetException ex)
        {
            Log.Default.TrackError(ex, "Execute error");
            // A connection failure offers the test set chooser, as in Connect. Every other error
            // maps to one text under the execution-failed title.
            if (ex.Error == TestSetError.ConnectFails)
            {
                if (await this.messageService.DisplayAlert(Resources.ConnectionFailedTitle, Resources.ConnectionFailedText, Resources.ChooseTestSet, Resources.Close))
                    ShowChooseTestSetCommand!.Execute(default);
            }
            else
            {
                // Each known error code gets its own resource text, and unlisted codes fall back
                // to the unknown-error text.
                var errorText = ex.Error switch
                {
                    TestSetError.ExecuteFails => Resources.ExecutionFailedText,
                    TestSetError.Disconnected => Resources.TestSetDisconnectedText,
                    TestSetError.GroundWireBroken => Resources.GroundWireBrokenExecuteText,
                    TestSetError.AmplifierConfigNotAvailable => Resources.AmplifierConfigNotAvailableText,
                    TestSetError.AmplifierSwitchedOff => Resources.AmplifierSwitchedOff,
                    TestSetError.AmplifierSwitchedOffOverTemperature => Resources.OverTemperatureError,
                    TestSetError.EventBufferOverrun => Resources.EventBufferOverrun,
                    TestSetError.ValidationError => Resources.ValidationErrorDuringExecution,
                    TestSetError.SafetyIssueFailSafe => Resources.SafetyIssueFailSafeText,
                    TestSetError.SafetyIssueUnconfirmed => Resources.SafetyIssueUnconfirmedText,
                    TestSetError.AmplifiersSwitchedOffBecauseOfDisarmOrEmergencyOff => Resources.AmplifiersSwitchedOffBecauseOfDisarmOrEmergencyOff,
                    TestSetError.AmplitudeOfVNOrINOutOfRange => Resources.AmplitudeOfVNOrINOutOfRange,
                    _ => Resources.UnknownErrorExecuteText,
                };
                await this.messageService.DisplayAlert(Resources.ExecutionFailedTitle, errorText, Resources.Close);
            }
        }
        catch (Exception ex)
        {
            Log.Default.TrackError(ex, "Execute error");
            await this.messageService.DisplayAlert(Resources.ExecutionFailedTitle, Resources.UnknownErrorExecuteText, Resources.Close);
        }
        finally
        {
            // Unsubscribing before stopping the monitor means a fall detected after execution ends
            // no longer triggers Disconnect.
            systemService.AccelerometerDeviceFallenDetected -= OnAccelerometerDeviceFallenDetected;
            systemService.StopAccelerometerMonitor();
            systemService.KeepScreenOn(false);
        }
    }

    private void OnAccelerometerDeviceFallenDetected(object? sender, EventArgs e)
    {
        // A detected fall cancels association, execution and connection together, not only the
        // running execution.
        Disconnect();
    }

    private void Stop()
    {
        // Only the running execution is cancelled. The connection, and with it observation, stays
        // open.
        executionSource?.Cancel();
    }

    private enum ExecutionMode
    {
        ExecuteState,
        ExecuteCpol
    }

    /// <summary>
    /// Activation requires the AuxDC state to be reported as off, the configured voltage to be
    /// error-free, and the voltage to be above zero. A null state disables the command.
    /// </summary>
    private bool CanActivateAuxDC() => testSetService.AuxDCState?.IsOff == true && !Root!.TestSetConfig.AuxDCVoltage.HasErrors && Root!.TestSetConfig.AuxDCVoltage.Value > 0;
    private bool CanDeactivateAuxDC() => testSetService.AuxDCState?.IsEnabled == true;

    private async Task SetAuxDC(bool on)
    {
        Telemetry.TrackEvent("SetAuxDC", ("On", on.ToString()));

        try
        {
            // The configured voltage is passed in both directions, including when switching off.
            await this.testSetService.SetAuxDC(on, Root!.TestSetConfig.AuxDCVoltage.Value);
        }
        catch (Exception ex)
        {
            Log.Default.TrackError(ex, "SetAuxDC error");
            await this.messageService.DisplayAlert(Resources.ExecutionFailedTitle, Resources.UnknownErrorExecuteText, Resources.Close);
        }
    }

    #endregion

    #region Private methods

    private static AssociateViewModel InitializeViewModel(AssociateViewModel viewModel) => viewModel;

    private void OnAppStopped(object? sender, EventArgs e)
    {
        Disconnect();
    }

    private void NavigationCompleted(object? sender, NavigationCompletedEventArgs e)
    {
        // Cancel pending task if a different main view page (!= AssociateView) is navigated to.
        if (e.View is not IAssociateView)
        {
            // Association is cancelled only while the test set is not yet associated. A completed
            // association survives leaving the associate page.
            if (testSetService.IsAssociated == false)
            {
                associateTokenSource?.Cancel();
            }
        }

        // Disconnect when switching to a different main view page (!= IExecutionAware).
        if (e.View is not IExecutionAware)
        {
            // Any view that is not IExecutionAware ends the session. This check runs independently
            // of the association check above, so one navigation can do both.
            Disconnect();
        }
    }

    private void TestSetServicePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ITestSetService.IsConnected))
        {
            // On disconnect every binary input's closed state becomes null (unknown), because the
            // inputs are no longer being reported.
            if (!testSetService.IsConnected)
            {
                // Reset binary input closed state.
                foreach (var input in Root!.SignalPool.BinaryInputSignals)
                    input.IsClosed = null;
            }
        }
        else if (e.PropertyName == nameof(ITestSetService.AuxDCState))
        {
            // When the test set reports AuxDC as on, its actual voltage is copied into the
            // configuration, which in turn raises the voltage's own change handler.
            if (testSetService.AuxDCState?.IsOn == true)
            {
                Root!.TestSetConfig.AuxDCVoltage.Value = testSetService.AuxDCState.Voltage;
            }

            activateAuxDCCommand.RaiseCanExecuteChanged();
            deactivateAuxDCCommand.RaiseCanExecuteChanged();
        }
        else if (e.PropertyName == nameof(ITestSetService.SafetyState))
        {
            // Only activation is refreshed when the safety state changes. Deactivation depends
            // solely on AuxDCState.
            activateAuxDCCommand.RaiseCanExecuteChanged();
        }
    }

    private void PolarityCheckPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(PolarityCheck.SelectedSignal))
        {
            executeCpolCommand.RaiseCanExecuteChanged();
        }
    }

    private void AuxDCVoltagePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(QuantityBase.HasErrors) or nameof(QuantityBase.Value))
        {
            activateAuxDCCommand.RaiseCanExecuteChanged();
        }
    }

    private void EventListCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Add)
        {
            // A null NewItems is treated as empty. Each added item is logged through its own
            // string form.
            foreach (EventItem item in e.NewItems ?? Array.Empty<object?>())
            {
                Log.Default.Info("{0}", item);
            }
        }
    }
    #endregion
}
