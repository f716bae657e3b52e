/*
 * Runs one execution on the connected test set, either a test or a polarity check (when cpol is
 * true), and then undoes everything it set up. A demo test set only fakes events until it is
 * cancelled. A real one first checks the safety state and asks the user about device warnings
 * through the callbacks. It then requests control of the sequence and the analog outputs, resolves
 * and sends amplifier configs (including zero configs), fills channelMap and hands over to
 * ExecuteAndWait. The fields cancellationSource, cancellationReason, execTestSet, channelMap and
 * analogOutputQueue are shared with other members, and the finally block resets them for the next
 * call.
 */
namespace Velteto.CmcSwift.Presentation.Services;

using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Applications.Services;
using Domain.Foundation;
using Domain.TestSequence;
using Domain.TestSetConfigs;
using Domain.TestSignals;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.Core;
using Quantities;
using Error = Applications.Services.TestSetError;
using TestSetException = Applications.Services.TestSetException;
using ServiceSafetyState = Applications.Services.SafetyState;
using Log = Velteto.CmcSwift.Presentation.Log;

internal partial class TestSetService : Model, ITestSetService
{
	/// <summary>
	/// Returns normally when the user declines a warning callback. Throws TestSetException when not
	/// connected, when the safety state or amplifier config is invalid, or on unexpected errors.
	/// </summary>
	public async Task ExecuteAsync(bool cpol, CancellationToken cancellation, Func<Task<bool>> ignoreTainted, Func<Task<bool>> ignoreRtcBatteryEmpty, Func<Task<bool>> ignoreFanCheckFailed, Func<Task<bool>> ignoreGroundWireBreak, Action<OverloadsChangedEvent> overloadsChangedEvent)
	{
		if (!IsConnected)
			throw new TestSetException("TestSet is not connected.", Error.ConnectFails);

		// Cleared so that a reason from an earlier run is not rethrown by the filtered catch
		// further down.
		cancellationReason = null;
		// The linked source lets TryCancel in the finally block stop work on linkedToken without
		// cancelling the caller's token.
		cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(cancellation);
		var linkedToken = cancellationSource.Token;

		// Snapshot that is used for both setup and cleanup, so a later change of SelectedTestSet
		// does not change the device being driven.
		execTestSet = GetTestSet();
		// Becomes true only after both RequestAsync calls succeed, and decides whether the finally
		// block releases control.
		var execCompleted = false;
		ISequence? sequence = null;
		IAnalogOutputs? analogOutputs = null;
		// Set just before the observation loop, and decides whether the finally block disables and
		// re-executes the analog outputs.
		var analogOutputsExecuting = false;

		try
		{
			try
			{
				// A test run exposes ExecutingState, while a polarity check signals itself through
				// IsExecuting instead.
				if (!cpol)
					ExecutingState = Root.Sequence.ActiveState;

				if (cpol)
				{
					IsExecuting = true;
				}

				// The demo branch never leaves its loops normally, and only Task.Delay throwing on
				// cancellation ends it. Because execCompleted and analogOutputsExecuting stay
				// false, the outer finally then skips hardware cleanup.
				if (IsDemoTestSet(SelectedTestSet))
				{
					try
					{
						if (cpol)
						{
							while (true)
							{
								// A demo polarity check just toggles Overload every 4 seconds.
								await Task.Delay(4000, cancellation);
								Overload = !Overload;
							}
						}

						var intCounter = 0;
						// Null when there is no analog output system or no signal, and that case
						// skips the overload events.
						var cntrl = ExecutingState!.AnalogOutputSystemValues.FirstOrDefault()?.System.Signals.FirstOrDefault();
						var isOliveOn = true;
						var aout1Signal = ExecutingState!.AnalogOutputSystemValues.FirstOrDefault()?.Setting.Outputs[0].Values[0];
						var aout1startAmplitude = aout1Signal?.Amplitude.Clone();

						await Task.Delay(2000, cancellation);

						while (true)
						{
							// Each tick lasts 2 s. On even ticks the counter is added to the
							// amplitude, so after ticks 0, 2 and 4 it reads start+0+2+4 = start+6.
							if (intCounter % 2 == 0 && aout1Signal is not null)
							{
								aout1startAmplitude!.Value = aout1startAmplitude.Value + intCounter;
								Root.TestResult.AddCauseEvent(DateTime.UtcNow - this.demoStartTime, Domain.TestResults.EventItemType.OperatorInput, aout1Signal.Name, aout1startAmplitude.FullDisplayText, false);
							}
							// Ticks 0, 4, 8 and so on send one overload status that alternates on,
							// off, on, starting with on. So the state changes every 8 s.
							if (cntrl is not null && intCounter % 4 == 0)
							{
								overloadsChangedEvent(new OverloadsChangedEvent(new OverloadStatus[] { new OverloadStatus(cntrl.Signal, 0, isOliveOn) }));
								isOliveOn = !isOliveOn;
							}
							intCounter++;

							await Task.Delay(2000, cancellation);
						}
					}
					finally
					{
						ExecutingState = null;
						if (cpol)
						{
							IsExecuting = false;
						}
					}
				}

				// Use assigned test set during execution despite test set switch
				sequence = execTestSet.Sequence;
				analogOutputs = execTestSet.AnalogOutputs;

				try
				{
					// Handle special warnings. A test set without a safety system (before NET3, or safety
					// switched off) is Disabled from RunAsync on and runs as well.
					if (SafetyState is not (ServiceSafetyState.ActiveReady or ServiceSafetyState.Disabled))
					{
						Log.Default.TrackError($"Safety.ExecuteCoreInvalidSafetyState: {SafetyState}");

						if (SafetyState is ServiceSafetyState.Active)
							throw new TestSetException("Safety state invalid: {0}", TestSetError.ExecuteFails);

						if (SafetyState is ServiceSafetyState.SafeLocked)
							throw new TestSetException("Safety state invalid: {0}", TestSetError.ExecuteFails);

						throw new TestSetException("Safety state invalid: {0}", TestSetError.Unknown);
					}

					// Asks only while the warning is not yet accepted. A refusal returns before
					// anything is requested, so cleanup releases nothing.
					if (execTestSet.IsTainted && !ignoreTaintedFlag)
					{
						ignoreTaintedFlag = await ignoreTainted();
						if (!ignoreTaintedFlag)
							return;
					}

					if (execTestSet.IsRtcBatteryEmpty && !ignoreRtcBatteryEmptyFlag)
					{
						ignoreRtcBatteryEmptyFlag = await ignoreRtcBatteryEmpty();
						if (!ignoreRtcBatteryEmptyFlag)
							return;
					}

					if (execTestSet.FanCheckFailed && !ignoreFanCheckFailedFlag)
					{
						ignoreFanCheckFailedFlag = await ignoreFanCheckFailed();
						if (!ignoreFanCheckFailedFlag)
							return;
					}

					// The UTC date is computed once, so the comparison and the stored date use the
					// same value.
					var today = DateTime.UtcNow.Date;
					// A ground wire break is acknowledged per UTC day, unlike the other warnings,
					// which, once accepted, stay ignored until another test set is selected.
					if (execTestSet.GroundWireBreakOccurred && ignoreGroundWireBreakDate != today)
					{
						if (await ignoreGroundWireBreak())
							ignoreGroundWireBreakDate = today;
						else
							return;
					}

					// Request control
					linkedToken.ThrowIfCancellationRequested();

					// Control is requested on the sequence first, then on the analog outputs.
					await sequence.RequestAsync();
					await analogOutputs.RequestAsync();
					execCompleted = true;

					// Configure
					GetAnalogOutputConfigs(cpol, out var aoConfigs, out var boosterConfigs);

					// Zero configs referenced by the configs are collected separately, so they are
					// resolved too but not sent as configs of their own.
					var aoConfigZero = aoConfigs
						.Select(x => x.ZeroConfig)
						.WhereNotNull()
						.ToArray();
					var boosterConfigZero = boosterConfigs
						.Select(x => x.ZeroConfig)
						.WhereNotNull()
						.ToArray();

					var configs = await analogOutputs.GetAvailableConfigurationsAsync();
					// Except drops any config equal to a zero config, and each lookup yields null
					// when the device lacks that wiring image index.
					var vIndices = aoConfigs.Except(aoConfigZero).Select(x => configs.GetVoltageAmplifierConfig(x.WiringImageIndex)).ToArray();
					var iIndices = boosterConfigs.Except(boosterConfigZero).Select(x => configs.GetCurrentAmplifierConfig(x.WiringImageIndex)).ToArray();
					var vIndicesZero = aoConfigZero.Select(x => configs.GetVoltageAmplifierConfig(x.WiringImageIndex)).ToArray();
					var iIndicesZero = boosterConfigZero.Select(x => configs.GetCurrentAmplifierConfig(x.WiringImageIndex)).ToArray();

					// Used only for the error text and telemetry. For example, config index 3 with
					// zero config index 5 yields "3, 5".
					var biggestWiringIndexV = aoConfigs.Concat(aoConfigZero).Select(x => x.WiringImageIndex).ToArray();
					var biggestWiringIndexI = boosterConfigs.Concat(boosterConfigZero).Select(x => x.WiringImageIndex).ToArray();

					// A single unresolved index aborts before anything is configured on the
					// device.
					if (vIndices.Any(x => x is null) || iIndices.Any(x => x is null) || vIndicesZero.Any(x => x is null) || iIndicesZero.Any(x => x is null))
					{
						throw new TestSetException($"The required amplifier config is not available: Indices V[{string.Join(", ", biggestWiringIndexV)}], I[{string.Join(", ", biggestWiringIndexI)}]", Error.AmplifierConfigNotAvailable);
					}

					// Attaches each resolved zero amplifier config to its main config with its
					// channel number. Single throws unless exactly one entry matches, and the
					// generic catch turns that into Unknown.
					foreach (var c in aoConfigs.Where(x => x.ZeroConfig is not null))
					{
						var vZero = vIndicesZero.Single(y => y.WiringImageIndex == c.ZeroConfig!.WiringImageIndex);
						vIndices.Single(v => v.WiringImageIndex == c.WiringImageIndex).SetZeroConfig(vZero, c.ZeroChannelNumber);
					}

					foreach (var c in boosterConfigs.Where(x => x.ZeroConfig is not null))
					{
						var iZero = iIndicesZero.Single(y => y.WiringImageIndex == c.ZeroConfig!.WiringImageIndex);
						iIndices.Single(i => i.WiringImageIndex == c.WiringImageIndex).SetZeroConfig(iZero, c.ZeroChannelNumber);
					}

					// Only main configs are sent, and zero configs reach the device through
					// SetZeroConfig.
					await analogOutputs.ConfigureAsync(vIndices.Concat(iIndices).ToArray());

					// Make channelMap
					foreach (var ao in cpol ? new IAnalogOutputSignal[] { Root.PolarityCheck.SelectedSignal! }
						: Root.SignalPool.VOutputSignals.Concat<IAnalogOutputSignal>(Root.SignalPool.IOutputSignals))
					{
						var config = GetTestSetTuple(ao.Config);

						// Maps local channel k to the config channel at k + ConfigChannelIndex.
						// With index 3 and 3 channels, that is Channels[3], [4] and [5].
						for (var k = 0; k < ao.ChannelsCount; k++)
						{
							channelMap.Add((ao, k, config.Channels[k + ao.ConfigChannelIndex], new ChannelStatus()));
						}
					}

					// Track all analog output configs
					Telemetry.TrackEvent("AnalogOutputsConfig", ("TestSetType", execTestSet!.TestSetType.ToString()), ("VIndices", string.Join(",", biggestWiringIndexV)),
						("IIndices", string.Join(",", biggestWiringIndexI)));
				}
				catch (OperationCanceledException)
				{
					// Rethrown unchanged so the generic catch below does not wrap it.
					throw;
				}
				catch (TestSetException)
				{
					throw;
				}
				catch (TestSetDisconnectedException ex)
				{
					// Disconnect triggers cancellation, which is handled here
					if (!cancellation.IsCancellationRequested)
						throw new TestSetException("Analog outputs error: Disconnected", TestSetError.Disconnected, ex);
				}
				catch (Exception ex)
				{
					// Any other failure during setup is wrapped with TestSetError.Unknown, keeping
					// the original as inner exception.
					throw new TestSetException("Analog outputs error: Unknown", TestSetError.Unknown, ex);
				}

				// The polarity check runs the switch-off sequence; a test declares its own in
				// ExecuteAndWait.
				if (cpol)
					DeclareSwitchOffSequence(sequence!, execTestSet!.EventBuffer, analogOutputs!, GetTestSetTuple(Root.PolarityCheck.SelectedSignal!.Config).Channels[0]);

				// Observation loop
				analogOutputsExecuting = true;
				// ExecuteAndWait gets both the caller's token and the linked one.
				await ExecuteAndWait(cpol, cancellation, linkedToken, overloadsChangedEvent);
			}
			catch (OperationCanceledException) when (cancellationReason is not null)
			{
				// Special treatment of OperationCanceledException
				throw cancellationReason;
			}
		}
		finally
		{
			// Cancelling first stops anything still waiting on linkedToken before the outputs are
			// shut down.
			TryCancel(cancellationSource);
			ExecutingState = null;

			if (cpol)
			{
				IsExecuting = false;
			}

			Overload = false;

			// Cleared on every exit, including the demo and early-return paths.
			analogOutputQueue.Clear();

			// Stop and unrequest analog outputs
			try
			{
				// Disable followed by ExecuteAsync turns the outputs off on the device before
				// control is released. Both are skipped when the device is offline.
				if (analogOutputsExecuting && execTestSet.IsOnline)
				{
					execTestSet.AnalogOutputs.Disable();
					await execTestSet.AnalogOutputs.ExecuteAsync();
				}

				if (execCompleted && execTestSet.IsOnline)
				{
					// Released in the reverse order of the requests.
					await execTestSet.AnalogOutputs.ReleaseAsync();
					await execTestSet.Sequence.ReleaseAsync();
				}
			}
			catch (TestSetDisconnectedException)
			{
				// ioserver has been disconnected (and is probably offline/hung), so just ignore it
			}
			catch (Exception ex)
			{
				// A cleanup failure other than a disconnect is logged, and the test set is
				// disconnected.
				Log.Default.TrackError(ex, "Could not disable analog outputs");
				execTestSet?.Disconnect();
			}

			// Disconnects only when the event buffer is no longer observing, once the outputs are
			// off and released.
			if (execTestSet?.EventBuffer.IsObserving == false)
				execTestSet.Disconnect();

			// Resetting the shared state lets the next call start fresh. The source is disposed
			// only after TryCancel has run.
			channelMap.Clear();
			execTestSet = null;
			cancellationReason = null;
			cancellationSource?.Dispose();
			cancellationSource = null;
		}
	}
}
