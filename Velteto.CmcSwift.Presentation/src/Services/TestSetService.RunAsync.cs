/*
 * Runs one connection session with the selected test set and holds it open until it is cancelled
 * or fails. For a demo test set it only fakes alternating binary input and output events every two
 * seconds. For a real device it finds it, connects with a security check, associates, locks the
 * event buffer and, when observing, reads AuxDC and locks and configures the binary outputs and
 * inputs before subscribing to events and waiting. The ConnectionContext carries the linked
 * cancellation source, the device, the output state and every event handler. Once the selection
 * checks pass, the finally blocks detach handlers, disconnect, reset the connection flags and
 * cancel and dispose the linked source.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.NTsil.Core;
using Velteto.NTsil.Sam;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.Core;
using AuxDCOutputState = Velteto.CmcSwift.Applications.Services.AuxDCOutputState;
using TestSetAuxDCOutputState = Velteto.TestSetControl.BusinessInfrastructure.AuxDCOutputState;
using TestSetException = Velteto.CmcSwift.Applications.Services.TestSetException;
using ServiceSafetyState = Velteto.CmcSwift.Applications.Services.SafetyState;

namespace Velteto.CmcSwift.Presentation.Services;

internal partial class TestSetService : Model, ITestSetService
{
    /// <summary>
    /// Never returns normally: both the demo loop and the final infinite delay end only through
    /// cancellation or an exception. The started callback fires once the session is live, before
    /// IsConnected is set in the real path. showAssociate is called only when the device is not
    /// associated and auto-associate is off.
    /// </summary>
    public async Task RunAsync(bool observe, Action started, Func<CancellationToken> showAssociate,
        Action<BinaryInputsChangedEvent> binaryInputsChanged, Action<BinaryOutputChangedEvent> binaryOutputChanged,
        Action<AnalogOutputChangedEvent> analogOutputChanged, CancellationToken cancellation)
    {
        // The context is built before the checks below. Those checks throw before the try blocks,
        // so the cleanup in the finally blocks does not run for them.
        var context = new ConnectionContext(this, binaryOutputChanged, analogOutputChanged, binaryInputsChanged, cancellation);
        if (SelectedTestSet == null)
        {
            throw new TestSetException("No test set selected.", TestSetError.ConnectFails);
        }
        if (SelectedTestSet.IsPlaceholder)
        {
            throw new TestSetException("Test set is a placeholder: " + SelectedTestSet?.ToString(), TestSetError.ConnectFails);
        }
        // Rejects a second run while one is connecting or connected. The finally blocks reset both
        // flags, which is what lets a later call pass this check.
        if (IsConnected || IsConnecting)
        {
            throw new TestSetException("TestSet is already connected.", TestSetError.ConnectFails);
        }
        context.CancellationReason = null;
        // The linked source lets the session be cancelled either by the caller's token or through
        // the context's own source. In the second case a CancellationReason can be set, and the
        // catch near the end then rethrows that reason.
        context.CancellationSource = CancellationTokenSource.CreateLinkedTokenSource(context.Cancellation);
        try
        {
            // From here every delay and call uses the linked token, so any of them ends when
            // either cancellation source fires.
            context.Cancellation = context.CancellationSource.Token;
            context.TestSet = null;
            context.BinaryOutputs = Array.Empty<IBinaryOutput>();
            context.BinaryOutputsState = Root.Sequence.ActiveState;
            try
            {
                try
                {
                    IsConnecting = true;
                    if (IsDemoTestSet(SelectedTestSet))
                    {
                        // The demo path fakes a two-second connect, reports safety as Disabled and
                        // shows AuxDC as Off at 0.0 V. It never touches a device.
                        await Task.Delay(2000, context.Cancellation);
                        SafetyState = ServiceSafetyState.Disabled;
                        IsConnected = true;
                        IsConnecting = false;
                        demoStartTime = DateTime.UtcNow;
                        started();
                        var binaryInput = Root.SignalPool.BinaryInputSignals.FirstOrDefault();
                        var binaryInputState = true;
                        var binaryOutput = Root.SignalPool.BinaryOutputSignals.FirstOrDefault();
                        var binaryOutputState = true;
                        AuxDCState = new AuxDCState(AuxDCOutputState.Off, 0.0);
                        await Task.Delay(2000, context.Cancellation);
                        // Runs until a delay throws on cancellation. The input toggles on each
                        // pass, every 2 s. The output toggles when i % 3 == 0, so on i = 0, 3, 6,
                        // about every 6 s. Both states start true, so the first events report
                        // false. Timestamps are relative to demoStartTime.
                        for (var i = 0; ; i++)
                        {
                            binaryInputState = !binaryInputState;
                            if (binaryInput != null)
                            {
                                binaryInputsChanged(new BinaryInputsChangedEvent(new[] { new BinaryInputEvent(DateTime.UtcNow - demoStartTime, binaryInput, binaryInputState) }));
                            }
                            if (i % 3 == 0)
                            {
                                binaryOutputState = !binaryOutputState;
                                if (binaryOutput != null)
                                {
                                    binaryOutputChanged(new BinaryOutputChangedEvent(DateTime.UtcNow - demoStartTime, binaryOutput, binaryOutputState));
                                }
                            }
                            await Task.Delay(2000, context.Cancellation);
                        }
                    }

                    // Polls up to 40 times at 250 ms, about 10 s, until GetTestSet returns a
                    // connected device. Discovery is stopped even when the wait is cancelled.
                    await StartDiscovery();
                    try
                    {
                        for (var i = 0; i < 40 && context.TestSet?.IsConnected != true; i++)
                        {
                            await Task.Delay(250, context.Cancellation);
                            context.TestSet = GetTestSet();
                        }
                    }
                    finally
                    {
                        StopDiscovery();
                    }
                    // Covers both outcomes of the poll: no device was returned, or the device
                    // never reported itself connected.
                    if (context.TestSet?.IsConnected != true)
                    {
                        throw new TestSetException("Test set not found: " + SelectedTestSet?.ToString(), TestSetError.ConnectFails);
                    }
                    if (context.IsFirmwareIncompatible())
                    {
                        throw new TestSetException("Incompatible firmware version: " + context.TestSet.FirmwareVersion, TestSetError.IncompatibleFirmwareVersion);
                    }
                    context.Cancellation.ThrowIfCancellationRequested();

                    // The security level is read only for NET3 or newer boards. It stays null for
                    // older ones, which sends any connect failure below to the plain ConnectFails
                    // error.
                    SecurityLevel? securityLevel = null;
                    try
                    {
                        if (context.TestSet.NetBoardVersion >= NetBoardVersion.NET3)
                        {
                            securityLevel = await TestSetSecurityService.GetSecurityLevel(context.TestSet.IPAddress ?? throw new InvalidOperationException("testSet.IPAddress is null"), context.Cancellation);
                        }
                        await context.TestSet.ConnectAsync(context.Cancellation);
                        // If the device reports the default security level while a client
                        // certificate is stored for its model and serial number, this is treated
                        // as a mutual-authentication mismatch. The catch below maps it to
                        // SecurityLevel2Expected. A null level never equals the default, so
                        // pre-NET3 boards skip this check.
                        if (securityLevel == default(SecurityLevel) && await TestSetSecurityService.ExistsClientCertificate(context.TestSet.Model, context.TestSet.SerialNumber))
                        {
                            throw new TestSetFatalException("", new MutualAuthenticationException("Mutual authentication expected."), EngineErrorCode.Internal);
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation passes through unchanged so the filter near the end can
                        // still swap in a recorded CancellationReason.
                        throw;
                    }
                    catch (TestSetFatalException ex) when (ex.InnerException is MutualAuthenticationException)
                    {
                        throw new TestSetException("Security level 2 expected: " + SelectedTestSet?.ToString(), TestSetError.SecurityLevel2Expected, ex);
                    }
                    catch (Exception ex)
                    {
                        // Maps connect failures by what was read: VerifyMutual gives
                        // SecurityCredentialsInvalid, any other level gives SecurityUnknownError,
                        // and no level gives ConnectFails.
                        if (securityLevel == SecurityLevel.VerifyMutual)
                        {
                            throw new TestSetException("Security credentials outdated or invalid: " + SelectedTestSet?.ToString(), TestSetError.SecurityCredentialsInvalid, ex);
                        }
                        if (securityLevel.HasValue)
                        {
                            throw new TestSetException("Unknown security error: " + SelectedTestSet?.ToString(), TestSetError.SecurityUnknownError, ex);
                        }
                        throw new TestSetException("Connect failed: " + SelectedTestSet?.ToString(), TestSetError.ConnectFails, ex);
                    }
                    context.Cancellation.ThrowIfCancellationRequested();
                    // Attached only after a successful connect. It is detached again in the
                    // finally block.
                    context.TestSet.PropertyChanged += context.OnTestSetPropertyChanged;

                    try
                    {
                        var stopwatch = Stopwatch.StartNew();
                        // Polls every 200 ms for the association flag. If it is still unknown
                        // after more than 3 s of stopwatch time, the run fails with
                        // TestSetError.Unknown.
                        while (!context.TestSet.IsAssociatedToThisClient.HasValue)
                        {
                            await Task.Delay(200, context.Cancellation);
                            if (stopwatch.Elapsed > TimeSpan.FromSeconds(3.0))
                            {
                                throw new TestSetException("Could not read assoc info", TestSetError.Unknown);
                            }
                        }
                        // IsAssociated becomes true only for a definite true. Here the flag is
                        // already known, so a false yields false.
                        IsAssociated = context.TestSet.IsAssociatedToThisClient == true;
                        context.Cancellation.ThrowIfCancellationRequested();
                        if (context.TestSet.IsAssociatedToThisClient == false)
                        {
                            if (appInfoService.UseAutoAssociate)
                            {
                                await context.TestSet.DirectAssociateAsync();
                            }
                            else
                            {
                                // The callback shows the association prompt and returns its token.
                                // The check after AssociateAsync turns a dismissed prompt into an
                                // OperationCanceledException, which the catch below lets through
                                // unwrapped.
                                var associateCancellation = showAssociate();
                                await context.TestSet.AssociateAsync(associateCancellation);
                                associateCancellation.ThrowIfCancellationRequested();
                            }
                            // Takes whatever the device reports after the attempt, which may still
                            // be false.
                            IsAssociated = context.TestSet.IsAssociatedToThisClient;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (TestSetException)
                    {
                        // Keeps the 3-second timeout error as TestSetError.Unknown instead of
                        // rewrapping it as AssociationFailed.
                        throw;
                    }
                    catch (Exception innerException)
                    {
                        throw new TestSetException("Could not associate", TestSetError.AssociationFailed, innerException);
                    }

                    try
                    {
                        // Locks the event buffer. Engine errors map as follows: license violation
                        // or expiry gives LicenseError, an already-locked resource gives
                        // ResourceNotAvailable, and anything else gives Unknown.
                        await context.TestSet.ResourceIdentifier.CalculateResourceAsync(1);
                        await context.TestSet.EventBuffer.RequestAsync();
                    }
                    catch (TestSetException)
                    {
                        throw;
                    }
                    catch (TestSetExceptionBase ex)
                    {
                        if (ex.EngineErrorCode == EngineErrorCode.LicenseViolation || ex.EngineErrorCode == EngineErrorCode.LicenseExpired)
                        {
                            throw new TestSetException("License error", TestSetError.LicenseError, ex);
                        }
                        if (ex.EngineErrorCode == EngineErrorCode.ResourcesAlreadyLocked)
                        {
                            throw new TestSetException("Event buffer resource not available", TestSetError.ResourceNotAvailable, ex);
                        }
                        throw new TestSetException("Could not lock event buffer", TestSetError.Unknown, ex);
                    }
                    catch (Exception innerException)
                    {
                        throw new TestSetException("Could not lock event buffer", TestSetError.Unknown, innerException);
                    }

                    // Without observe, only the event buffer is locked and observed. The context's
                    // BinaryOutputs then stays empty, and no service or sequence handlers are
                    // attached.
                    if (observe)
                    {
                        // Only reads the current AuxDC state. Any reported output mode other than
                        // on or on-but-not-armed is shown as Off.
                        if (Root.TestSetConfig.Capability.SupportsAuxDC.HasValue)
                        {
                            context.Cancellation.ThrowIfCancellationRequested();
                            try
                            {
                                // The AuxDC resource is requested before its data is read, so a
                                // lock held elsewhere shows up here as ResourcesAlreadyLocked.
                                await context.TestSet.AuxDC.RequestAsync();
                                IAuxDCData result = await context.TestSet.AuxDC.GetDataAsync();
                                AuxDCState = new AuxDCState((result.AuxDCOutputState == TestSetAuxDCOutputState.On) ? AuxDCOutputState.On : ((result.AuxDCOutputState == TestSetAuxDCOutputState.OnButNotArmed) ? AuxDCOutputState.OnButNotArmed : AuxDCOutputState.Off), result.Voltage);
                            }
                            catch (TestSetException)
                            {
                                throw;
                            }
                            catch (TestSetExceptionBase ex)
                            {
                                if (ex.EngineErrorCode == EngineErrorCode.ResourcesAlreadyLocked)
                                {
                                    throw new TestSetException("AuxDC resource not available", TestSetError.ResourceNotAvailable, ex);
                                }
                                throw new TestSetException("Could not configure AuxDC", TestSetError.Unknown, ex);
                            }
                            catch (Exception innerException)
                            {
                                throw new TestSetException("Could not configure AuxDC", TestSetError.Unknown, innerException);
                            }
                        }

                        if (Root.TestSetConfig.BinaryOutputConfigs.Any())
                        {
                            context.Cancellation.ThrowIfCancellationRequested();
                            try
                            {
                                var availableBinaryOutputs = await context.TestSet.BinaryOutputs.GetAvailableOutputsAsync(false);
                                // Each configured output takes the available output of its index;
                                // a missing one is reported as "Could not configure binary
                                // outputs".
                                context.BinaryOutputs = (from x in Root.TestSetConfig.BinaryOutputConfigs
                                                         select GetBinaryOutput(availableBinaryOutputs, x)).ToArray();
                                // The selected outputs are locked first. Handlers are then
                                // attached to the service, the sequence and every
                                // BinaryOutputValue of every state, so later edits reach the
                                // device. Finally the active state's values are written once to
                                // set the initial outputs.
                                await context.TestSet.BinaryOutputs.RequestAsync(context.BinaryOutputs);
                                PropertyChanged += context.OnServicePropertyChanged;
                                Root.Sequence.PropertyChanged += context.OnSequencePropertyChanged;
                                foreach (var binaryOutputValue in Root.Sequence.States.SelectMany(y => y.BinaryOutputValues))
                                {
                                    binaryOutputValue.PropertyChanged += context.OnBinaryOutputValuePropertyChanged;
                                }
                                var binaryOutputs = Root.Sequence.ActiveState.BinaryOutputValues.Select(context.ToBinaryOutputState).ToArray();
                                await context.TestSet.BinaryOutputs.SetOutputsStateAsync(binaryOutputs);
                            }
                            catch (TestSetException)
                            {
                                throw;
                            }
                            catch (TestSetExceptionBase ex)
                            {
                                if (ex.EngineErrorCode == EngineErrorCode.ResourcesAlreadyLocked)
                                {
                                    throw new TestSetException("Binary output resource not available", TestSetError.ResourceNotAvailable, ex);
                                }
                                throw new TestSetException("Could not configure binary outputs", TestSetError.Unknown, ex);
                            }
                            catch (Exception innerException)
                            {
                                throw new TestSetException("Could not configure binary outputs", TestSetError.Unknown, innerException);
                            }
                        }

                        if (Root.TestSetConfig.BinaryInputConfigs.Any())
                        {
                            context.Cancellation.ThrowIfCancellationRequested();
                            // The nominal-voltage check applies only to boards older than NET3
                            // whose options are known and lack EP1. On such a board, any
                            // configured input below 0 V or above 300 V aborts the run, for
                            // example a 400 V input. It runs outside the try, so it is not
                            // rewrapped.
                            if (context.TestSet.NetBoardVersion < NetBoardVersion.NET3 && context.TestSet.TestSetOptions.HasValue && !context.TestSet.TestSetOptions.Value.HasFlag(TestSetOptions.EP1) && Root.TestSetConfig.BinaryInputConfigs.Any(x => x.NominalVoltage.Value < 0.0 || x.NominalVoltage.Value > 300.0))
                            {
                                throw new TestSetException("Binary inputs nominal value is out of range.", TestSetError.BinaryInputsNominalVoltageOutOfRange);
                            }
                            try
                            {
                                var availableBinaryInputs = await context.TestSet.BinaryInputs.GetAvailableInputsAsync(false, false);
                                // As with the outputs, each configured input takes the available
                                // input of its index, and a missing one fails.
                                var configs = (from x in Root.TestSetConfig.BinaryInputConfigs
                                               select (Config: x, Input: GetBinaryInput(availableBinaryInputs, x))).ToArray();
                                // Locks exactly the inputs picked above, then configures each one
                                // from its paired config through
                                // context.ToBinaryInputConfiguration.
                                await context.TestSet.BinaryInputs.RequestAsync(configs.Select(x => x.Input).ToArray(), false);
                                await context.TestSet.BinaryInputs.ConfigureInputsAsync(configs.Select(context.ToBinaryInputConfiguration).ToArray());
                            }
                            catch (TestSetException)
                            {
                                throw;
                            }
                            catch (TestSetExceptionBase ex)
                            {
                                if (ex.EngineErrorCode == EngineErrorCode.ResourcesAlreadyLocked)
                                {
                                    throw new TestSetException("Binary input resource not available", TestSetError.ResourceNotAvailable, ex);
                                }
                                throw new TestSetException("Could not configure binary inputs", TestSetError.Unknown, ex);
                            }
                            catch (Exception innerException)
                            {
                                throw new TestSetException("Could not configure binary inputs", TestSetError.Unknown, innerException);
                            }
                        }
                    }

                    try
                    {
                        if (observe)
                        {
                            // Signal events are forwarded only when observing. Binary-input
                            // changes are subscribed whenever the device reports locked inputs.
                            context.TestSet.EventBuffer.SignalEventOccurred += context.OnSignalEventOccurred;
                        }
                        if (context.TestSet.BinaryInputs.LockedBinaryInputs.Any())
                        {
                            context.TestSet.BinaryInputs.BinaryInputsChanged += context.OnBinaryInputsChanged;
                        }
                        await context.TestSet.EventBuffer.StartObservingAsync();
                        // Called before IsConnected is set, so the caller's started callback runs
                        // while IsConnecting is still true.
                        started();
                    }
                    catch (TestSetException)
                    {
                        throw;
                    }
                    catch (Exception innerException)
                    {
                        throw new TestSetException("Could not start event buffer observing", TestSetError.Unknown, innerException);
                    }

                    IsConnected = true;
                    IsConnecting = false;
                    // For NET3 or newer boards with safety enabled, critical outputs are marked
                    // active where not configured. SafetyState then gets two seconds to settle
                    // before it is checked. FailSafe or Unconfirmed aborts the run, and any other
                    // value, null included, continues.
                    if (context.TestSet?.NetBoardVersion >= NetBoardVersion.NET3 && appInfoService.IsSafetyEnabled)
                    {
                        context.SetCriticalOutputsActiveIfNotConfigured();
                        await Task.Delay(TimeSpan.FromSeconds(2.0), context.Cancellation);
                        if (SafetyState == ServiceSafetyState.FailSafe)
                        {
                            throw new TestSetException("Safety state does not allow to continue", TestSetError.SafetyIssueFailSafe);
                        }
                        if (SafetyState == ServiceSafetyState.Unconfirmed)
                        {
                            throw new TestSetException("Safety state does not allow to continue", TestSetError.SafetyIssueUnconfirmed);
                        }
                    }
                    else
                    {
                        // Boards without this safety path, or runs with safety disabled, report
                        // Disabled so the UI does not wait for a safety state.
                        SafetyState = ServiceSafetyState.Disabled;
                    }
                    // An infinite delay: the session stays connected here until the linked token
                    // is cancelled.
                    await Task.Delay(-1, context.Cancellation);
                }
                catch (OperationCanceledException) when (context.CancellationReason != null)
                {
                    throw context.CancellationReason;
                }
            }
            finally
            {
                // Undoes the subscriptions made above, whichever of them were reached, then
                // disconnects the device, drops queued output writes and clears all connection
                // flags and the safety state.
                if (context.TestSet != null)
                {
                    context.TestSet.PropertyChanged -= context.OnTestSetPropertyChanged;
                    context.TestSet.EventBuffer.SignalEventOccurred -= context.OnSignalEventOccurred;
                    context.TestSet.BinaryInputs.BinaryInputsChanged -= context.OnBinaryInputsChanged;
                }
                PropertyChanged -= context.OnServicePropertyChanged;
                Root.Sequence.PropertyChanged -= context.OnSequencePropertyChanged;
                foreach (var binaryOutputValue in Root.Sequence.States.SelectMany(y => y.BinaryOutputValues))
                {
                    binaryOutputValue.PropertyChanged -= context.OnBinaryOutputValuePropertyChanged;
                }
                context.TestSet?.Disconnect();
                binaryOutputQueue.Clear();
                IsConnecting = false;
                IsConnected = false;
                IsAssociated = null;
                SafetyState = null;
                // Cancels the linked token so anything still waiting on it ends with the session.
                // This runs in the inner finally, before the outer finally disposes the source.
                context.CancellationSource?.Cancel();
            }
        }
        finally
        {
            // Disposal comes last, after the Cancel above, so the source is never cancelled after
            // it has been disposed.
            context.CancellationSource?.Dispose();
        }
    }
}
