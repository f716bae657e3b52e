/*
 * Relays test set hardware events into the service's own state and events, and pushes binary
 * output changes to the hardware. Safety state notifications are mapped to the service's safety
 * state, and the aux DC output state is recomputed on the UI scheduler. Binary output changes are
 * enqueued on binaryOutputQueue before event 1 is signalled on the event buffer. When the buffer
 * reports cookie 1, one batch is dequeued and raised with the buffer's timestamp. Analog output
 * cookies likewise consume analogOutputQueue entries in order. Input changes, executing state
 * changes and going offline are handled through property change and event callbacks.
 */
using System.ComponentModel;
using System.Waf.Foundation;

using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.DomainComposition;
using Velteto.TestSetControl.BusinessInfrastructure;

using ServiceSafetyState = Velteto.CmcSwift.Applications.Services.SafetyState;
using TestSetSafetyState = Velteto.TestSetControl.BusinessInfrastructure.SafetyState;
using TestSetException = Velteto.CmcSwift.Applications.Services.TestSetException;
using AuxDCOutputState = Velteto.CmcSwift.Applications.Services.AuxDCOutputState;

namespace Velteto.CmcSwift.Presentation.Services;

internal partial class TestSetService : Model, ITestSetService
{
    private static bool IsOverloaded(
        (IAnalogOutputSignal Signal, int Index, IChannel Channel, ChannelStatus Status) x)
    {
        return x.Status.Overload;
    }

    /// <summary>
    /// The overload flag is always set to true, whatever x.Status holds.
    /// </summary>
    private static OverloadStatus ToOverloadStatus(
        (IAnalogOutputSignal Signal, int Index, IChannel Channel, ChannelStatus Status) x)
    {
        return new OverloadStatus(x.Signal, x.Index, true);
    }

    private BinaryOutputState GetBinaryOutputState(BinaryOutputValue x)
    {
        // Looks up the hardware output in binaryOutputs by the signal's config and keeps the
        // value's closed flag.
        return new BinaryOutputState(GetBinaryOutput(binaryOutputs, x.Signal.Config), x.IsClosed);
    }

    private BinaryInputConfiguration GetBinaryInputConfiguration((BinaryInputConfig, IBinaryInput) x)
    {
        return CreateBinaryInputConfiguration(Root.TestSetConfig, x.Item1, x.Item2);
    }

    private bool IsFirmwareIncompatible()
    {
        // An unknown (null) firmware version counts as compatible. The first two characters are
        // skipped before parsing, so "xx1.2.3" parses as 1.2.3. The firmware is incompatible if
        // the device says so, if the rest does not parse, or if it is older than
        // MinFirmwareVersion.
        return testSet.FirmwareVersion != null
            && (!testSet.IsFirmwareCompatible
                || !Version.TryParse(testSet.FirmwareVersion[2..], out var currentFirmwareVersion)
                || !IsSameOrNewer(currentFirmwareVersion, MinFirmwareVersion));
    }

    /// <summary>
    /// This is async void, so every exception must be caught here. The finally block resets
    /// SafetyState to unknown (null) whenever observation ends, whether by cancellation, error or normal
    /// completion.
    /// </summary>
    private async void ObserveSafetyState()
    {
        try
        {
            // OnSafetyStateChanged is called for each reported state until the cancellation token
            // stops the observation.
            await testSet.Safety.ObserveState(OnSafetyStateChanged, cancellation);
        }
        catch (OperationCanceledException)
        {
            // ignore
        }
        catch (Exception ex)
        {
            LogExtensions.TrackError(Log.Default, ex, "Safety.StartObservation");
        }
        finally
        {
            SafetyState = null;
        }
    }

    private void OnSafetyStateChanged(TestSetSafetyState state)
    {
        // The mapping and the aux DC update run through TaskHelper.Run on uiScheduler. An unmapped
        // state throws NotSupportedException inside that work, not in the caller.
        var process = () =>
        {
            SafetyState = state switch
            {
                TestSetSafetyState.NotReady => ServiceSafetyState.NotReady,
                TestSetSafetyState.Unconfirmed => ServiceSafetyState.Unconfirmed,
                TestSetSafetyState.Disabled => ServiceSafetyState.Disabled,
                TestSetSafetyState.Active => ServiceSafetyState.Active,
                TestSetSafetyState.ActiveReady => ServiceSafetyState.ActiveReady,
                TestSetSafetyState.SafeLocked => ServiceSafetyState.SafeLocked,
                TestSetSafetyState.Safe => ServiceSafetyState.Safe,
                TestSetSafetyState.FailSafe => ServiceSafetyState.FailSafe,
                _ => throw new NotSupportedException(state.ToString()),
            };

            // SafetyState is assigned before this, so the arming decision uses the new state. For
            // example, enabled aux DC becomes OnButNotArmed under Safe and On under Active.
            var auxDCState = AuxDCState;
            AuxDCOutputState auxDCOutputState;
            // Enabled aux DC is reported as on but not armed while the safety state is safe
            // (interlock key or safe to wire) or has failed. The previous voltage is always
            // carried over.
            if (!auxDCState.IsEnabled)
            {
                auxDCOutputState = AuxDCOutputState.Off;
            }
            else if (SafetyState is ServiceSafetyState.SafeLocked or ServiceSafetyState.Safe or ServiceSafetyState.FailSafe)
            {
                auxDCOutputState = AuxDCOutputState.OnButNotArmed;
            }
            else
            {
                auxDCOutputState = AuxDCOutputState.On;
            }

            AuxDCState = new AuxDCState(auxDCOutputState, auxDCState.Voltage);
        };

        TaskHelper.Run(process, uiScheduler);
    }

    private void OnTestSetAttributeChanged(
        object? sender,
        PropertyChangedEventArgs e)
    {
        // Only the transition to offline cancels; coming online is ignored.
        if (e.PropertyName == nameof(ITestSet.IsOnline) && !testSet.IsOnline)
        {
            TryCancel(cancellationSource);
        }
    }

    private void OnEventBufferSignalOccurred(object? sender, SignalEventOccurredEventArgs e)
    {
        // Cookie 1 releases one queued batch of binary output changes and raises one event per
        // signal, all with the same timestamp. If the queue is empty, the signal is ignored.
        if (e.Cookie == 1)
        {
            if (binaryOutputQueue.Count == 0)
            {
                return;
            }

            foreach (var (source, value) in binaryOutputQueue.Dequeue())
            {
                binaryOutputChanged(new BinaryOutputChangedEvent(e.Timestamp, source, value));
            }
        }
        else if (e.Cookie == 2)
        {
            if (analogOutputQueue.Count == 0)
            {
                return;
            }

            // The arguments of the dequeued entry are dropped; only the state is reported for the
            // On event.
            var (state, _) = analogOutputQueue.Dequeue();
            analogOutputChanged(new AnalogOutputChangedEvent(e.Timestamp, AnalogOutputChangedType.On, state, null));
        }
        else if (e.Cookie == 4)
        {
            // Cookies 4, 5 and 6 carry no state and never touch analogOutputQueue.
            analogOutputChanged(new AnalogOutputChangedEvent(e.Timestamp, AnalogOutputChangedType.Off, null, null));
        }
        else if (e.Cookie == 5)
        {
            analogOutputChanged(new AnalogOutputChangedEvent(e.Timestamp, AnalogOutputChangedType.OffOnBinaryTrigger, null, null));
        }
        else if (e.Cookie == 6)
        {
            analogOutputChanged(new AnalogOutputChangedEvent(e.Timestamp, AnalogOutputChangedType.OffOnOverloadTrigger, null, null));
        }
        else if (e.Cookie == 3)
        {
            if (analogOutputQueue.Count == 0)
            {
                return;
            }

            // The entry is consumed even when its args are null, so a null entry raises nothing
            // but still advances the queue.
            var (state, args) = analogOutputQueue.Dequeue();
            if (args == null)
            {
                return;
            }

            analogOutputChanged(new AnalogOutputChangedEvent(e.Timestamp, AnalogOutputChangedType.Value, state, args));
        }
    }

    private void OnBinaryInputsChanged(object? sender, BinaryInputsChangedEventArgs e)
    {
        // Each hardware input is mapped back to its configured binary input, and the result is
        // copied into an array.
        binaryInputsChanged(new BinaryInputsChangedEvent(e.BinaryInputEvents.Select(x =>
            new BinaryInputEvent(x.Timestamp, GetBinaryInput(x.BinaryInput), x.IsClosed)).ToArray()));
    }

    private void OnExecutingStatePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(ExecutingState))
        {
            OnExecutingStateChanged();
        }
    }

    private void OnRootActiveStatePropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(Root.Sequence.ActiveState))
        {
            OnExecutingStateChanged();
        }
    }

    private void OnExecutingStateChanged()
    {
        var oldState = binaryOutputsState;

        // An executing state takes precedence over the sequence's active state.
        binaryOutputsState = ExecutingState ?? Root.Sequence.ActiveState;

        // Single throws unless each signal has exactly one value in both the old and the new
        // state. Only values whose closed flag changed are sent. For example, old BO1 closed and
        // BO2 open, new both closed: only BO2 is sent.
        var values = Root.SignalPool.BinaryOutputSignals.Select(
            x => (x, binaryOutputsState.BinaryOutputValues.Single(y => y.Signal == x)))
            .Where(x => x.Item2.IsClosed != oldState.BinaryOutputValues.Single(y => y.Signal == x.x).IsClosed)
            .Select(x => x.Item2).ToArray();
        SetBinaryOutputValues(values);
    }

    private (BinaryOutputSignal, BinaryOutputValue) GetBinaryOutputValue(BinaryOutputSignal x)
    {
        return (x, binaryOutputsState.BinaryOutputValues.Single(y => y.Signal == x));
    }

    private void OnBinaryOutputPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Nothing is pushed when there is no test set or it is offline.
        if (testSet?.IsOnline == true && e.PropertyName == nameof(BinaryOutputValue.IsClosed))
        {
            SetBinaryOutputValues(new[] { (BinaryOutputValue)sender! });
        }
    }

    private async void SetBinaryOutputValues(
        IReadOnlyList<BinaryOutputValue> values)
    {
        // Values owned by a state other than binaryOutputsState are dropped, so edits to an
        // inactive state never reach the hardware.
        values = values.Where(x => ServiceLocator.Get<State>(x) == binaryOutputsState).ToArray();
        if (!values.Any())
        {
            return;
        }

        try
        {
            // The batch is enqueued before event 1 is signalled, so the cookie 1 handler finds it.
            binaryOutputQueue.Enqueue(values.Select(x => (x.Signal, x.IsClosed)).ToArray());

            if (values.Any(x => x.IsClosed))
            {
                // Closed and open outputs are set in two separate calls, with true and with false.
                testSet!.BinaryOutputs.SetOutputs(values.Where(x => x.IsClosed).Select(
                    x => GetBinaryOutput(binaryOutputs, x.Signal.Config)).ToArray(), true);
            }

            if (values.Any(x => !x.IsClosed))
            {
                testSet!.BinaryOutputs.SetOutputs(values.Where(x => !x.IsClosed).Select(
                    x => GetBinaryOutput(binaryOutputs, x.Signal.Config)).ToArray(), false);
            }

            testSet!.EventBuffer.SignalEvent(1);

            // This method is async void, so the catch below handles every failure, including
            // failures from the executed command.
            await ((ICommandExecution)testSet.BinaryOutputs).ExecuteAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            // ??= keeps the first recorded reason if several failures occur before cancellation.
            cancellationReason ??= new TestSetException("Could not set binary output states.", TestSetError.Unknown, ex);
            TryCancel(cancellationSource);
        }
    }

    private IBinaryOutput GetBinaryOutput(BinaryOutputConfig config)
    {
        // Uses availableBinaryOutputs, not the binaryOutputs field used by GetBinaryOutputState.
        return GetBinaryOutput(availableBinaryOutputs, config);
    }

    private (BinaryInputConfig, IBinaryInput) GetBinaryInputAssignment(BinaryInputConfig config)
    {
        return (config, GetBinaryInput(availableBinaryInputs, config));
    }

    private void GetAnalogOutputConfigs(
        bool cpol,
        out IReadOnlyList<AnalogOutputConfig> vOutputs,
        out IReadOnlyList<AnalogOutputConfig> iOutputs)
    {
        var selectedSignal = Root.PolarityCheck.SelectedSignal;
        // In CPOL mode a selected signal is required; the throw happens before either out
        // parameter is assigned.
        if (cpol && selectedSignal is null)
        {
            throw new InvalidOperationException("No CPOL signal selected.");
        }

        if (!cpol)
        {
            vOutputs = Root.TestSetConfig.VOutputConfigs;
        }
        else
        {
            vOutputs = selectedSignal!.SignalType == SignalType.V
                ? new[] { Root.PolarityCheck.SelectedSignal.Config }
                : Array.Empty<AnalogOutputConfig>();
        }

        if (!cpol)
        {
            iOutputs = Root.TestSetConfig.IOutputConfigs;
        }
        else
        {
            iOutputs = selectedSignal!.SignalType == SignalType.I
                ? new[] { Root.PolarityCheck.SelectedSignal.Config }
                : Array.Empty<AnalogOutputConfig>();
        }
    }
}
