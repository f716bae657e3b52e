/*
 * Runs the sequence that the test set's analog outputs are executing and completes when it ends.
 * The sequence is declared first, except in polarity-check mode, and then uploaded and started.
 * Analog outputs are enabled while it runs. Analog-output changes are pushed to the device until
 * cancellation. Local functions share the captured firstChange and analogOutputChangedService with
 * the class fields cancellationReason, cancellationSource and channelMap. Disconnects, ground-wire
 * breaks, validation errors and output failures record the first reason and cancel through
 * TryCancel. Handlers are attached only for the length of the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.DomainComposition;
using Velteto.TestSetControl;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.Core;
using IChannel = Velteto.TestSetControl.BusinessInfrastructure.IChannel;
using SignalType = Velteto.CmcSwift.Domain.Core.SignalType;

namespace Velteto.CmcSwift.Presentation.Services;

internal partial class TestSetService : Model, ITestSetService
{
	private Task ExecuteAndWait(bool polCheckMode, CancellationToken cancellation, CancellationToken linkedToken, Action<OverloadsChangedEvent> overloadsChangedEvent)
	{
		// Holds the oldest change not yet pushed, so that a burst of change events is collapsed
		// into one update by OnChanged.
		AnalogOutputChangedEventArgs firstChange = null;
		bool analogOutputsExecuting = false;
		var analogOutputChangedService = Root.AnalogOutputChangedService;
		ISequence sequence = execTestSet.Sequence;
		if (!polCheckMode)
		{
			DeclareSequence(sequence, execTestSet.AnalogOutputs);
		}
		// The returned task faults with OperationCanceledException once linkedToken is cancelled,
		// even after the sequence task finishes normally.
		return ExecuteSequence();

		IReadOnlyList<IAnalogOutputSignal> GetSignals()
		{
			if (!polCheckMode)
			{
				// In normal mode this builds VOutputSignals followed by IOutputSignals. In
				// polarity-check mode it returns only the selected signal.
				return Root.SignalPool.VOutputSignals.Concat<IAnalogOutputSignal>(Root.SignalPool.IOutputSignals).ToArray();
			}
			return new IAnalogOutputSignal[1] { Root.PolarityCheck.SelectedSignal };
		}

		void DeclareSequence(ISequence sequence, IAnalogOutputs analogOutputs)
		{
			// Only binary inputs flagged SwitchOffTrigger take part. Overload triggers apply only
			// to channelMap entries of signal type I, and only when SwitchOffOverloadTrigger is
			// set.
			BinaryEventTrigger[] binaryTriggers = (from x in Root.SignalPool.BinaryInputSignals
				where x.SwitchOffTrigger
				select new BinaryEventTrigger(GetBinaryInput(execTestSet.BinaryInputs.LockedBinaryInputs, x.Config))).ToArray();
			OverloadTrigger[] overloadTriggers = !Root.SignalPool.SwitchOffOverloadTrigger ? Array.Empty<OverloadTrigger>() : (from x in channelMap
				where x.Item1.SignalType == SignalType.I
				select new OverloadTrigger(x.Item3)).ToArray();
			bool hasBinaryTriggers = binaryTriggers.Any();
			bool hasOverloadTriggers = overloadTriggers.Any();
			// Both kinds of trigger present is rejected before BeginDeclaration, so nothing is
			// half-declared.
			if (hasBinaryTriggers && hasOverloadTriggers)
			{
				throw new InvalidOperationException("Binary and Overload triggers must not be used at the same time.");
			}
			sequence.BeginDeclaration();
			if (hasBinaryTriggers)
			{
				ISequenceLabel jumpLabel = sequence.CreateLabel();
				ISequenceLabel sequenceLabel = sequence.CreateLabel();
				// Each call at jumpLabel names sequenceLabel for the OR of all triggers and
				// jumpLabel again after a zero timeout. The event signal declared next lies
				// between the two labels.
				sequence.Wait(jumpLabel, new OrTrigger(binaryTriggers), sequenceLabel, TimeSpan.Zero, jumpLabel);
				execTestSet.EventBuffer.SignalEvent(5);
				sequence.Wait(sequenceLabel, TimeSpan.Zero, sequence.EndLabel);
			}
			else if (hasOverloadTriggers)
			{
				ISequenceLabel jumpLabel = sequence.CreateLabel();
				ISequenceLabel sequenceLabel = sequence.CreateLabel();
				sequence.Wait(jumpLabel, new OrTrigger(overloadTriggers), sequenceLabel, TimeSpan.Zero, jumpLabel);
				execTestSet.EventBuffer.SignalEvent(6);
				sequence.Wait(sequenceLabel, TimeSpan.Zero, sequence.EndLabel);
			}
			else
			{
				ISequenceLabel jumpLabel = sequence.CreateLabel();
				// With no triggers, the only step names its own label after a zero wait.
				sequence.Wait(jumpLabel, TimeSpan.Zero, jumpLabel);
			}
			// Outputs are disabled and cleared inside the declaration, before EndDeclaration
			// closes it.
			analogOutputs.Disable();
			analogOutputs.Clear();
			sequence.EndDeclaration();
			sequence.CancelSignalCookie = 4;
		}

		void OnTestSetPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "IsOnline" && !execTestSet.IsOnline)
			{
				// A disconnect keeps any earlier reason and is ignored as a reason once
				// cancellation was requested. A ground-wire break always overwrites the reason.
				if (!cancellation.IsCancellationRequested && cancellationReason == null)
				{
					cancellationReason = new global::Velteto.CmcSwift.Applications.Services.TestSetException("Test set disconnected", TestSetError.Disconnected, null);
				}
				TryCancel(cancellationSource);
			}
			if (e.PropertyName == "GroundWireBreakOccurred" && execTestSet.GroundWireBreakOccurred)
			{
				cancellationReason = new global::Velteto.CmcSwift.Applications.Services.TestSetException("Ground wire break occurred", TestSetError.GroundWireBroken, null);
				TryCancel(cancellationSource);
			}
		}

		void OnOverloadStatusChanged(object sender, OverloadStatusChangedEventArgs e)
		{
			List<OverloadStatus> changedStatus = new List<OverloadStatus>();
			foreach (IOverloadInfo x in e.ChangedOverloads)
			{
				// First throws if a reported channel has no channelMap entry. Item3 is the channel
				// and Item4 the mutable status.
				var (signal, index, _, status) = channelMap.First(y => y.Item3 == x.Channel);
				// Only real transitions are reported. For example, a channel already marked
				// overloaded and reported active again produces no event.
				if (status.Overload != x.IsActive)
				{
					status.Overload = x.IsActive;
					changedStatus.Add(new OverloadStatus(signal, index, x.IsActive));
				}
			}
			// The aggregate flag comes from the full OverloadsState, not just from the changed
			// channels.
			Overload = e.OverloadsState.Any(x => x.IsActive);
			if (changedStatus.Any())
			{
				overloadsChangedEvent(new OverloadsChangedEvent(changedStatus));
			}
			// Rebuilt after the statuses are updated, so it lists every channel that is currently
			// overloaded.
			OverloadStatusList = (from x in channelMap
				where x.Item4.Overload
				select new OverloadStatus(x.Item1, x.Item2, true)).ToArray();
		}

		async Task ExecuteSequence()
		{
			((INotifyPropertyChanged)execTestSet).PropertyChanged += OnTestSetPropertyChanged;
			execTestSet.AnalogOutputs.OverloadStatusChanged += OnOverloadStatusChanged;
			try
			{
				await ExecuteSequenceCore();
			}
			finally
			{
				((INotifyPropertyChanged)execTestSet).PropertyChanged -= OnTestSetPropertyChanged;
				execTestSet.AnalogOutputs.OverloadStatusChanged -= OnOverloadStatusChanged;
				// OnChanged is subscribed only inside ExecuteSequenceCore. The service is
				// reassigned there, so this removes it from the same instance it was added to.
				analogOutputChangedService.Changed -= OnChanged;
			}
		}

		async Task ExecuteSequenceCore()
		{
			await sequence.UploadAsync();
			// In polarity-check mode the sequence gets no token. Cancellation instead sets counter
			// 0 to 0 without waiting for the result.
			Task sequenceTask = sequence.ExecuteAsync(polCheckMode ? default(CancellationToken) : linkedToken);
			if (polCheckMode)
			{
				linkedToken.Register(delegate
				{
					TaskHelper.NoWait(sequence.SetCounterAsync(0, 0), true);
				});
			}
			if (!polCheckMode)
			{
				// A null change marks the start of execution in the queue.
				analogOutputQueue.Enqueue((ExecutingState, null));
			}
			try
			{
				await WrapException(async delegate
				{
					await SetAndEnableSystems(true, 2, polCheckMode);
				});
				analogOutputsExecuting = true;
				analogOutputChangedService = Root.AnalogOutputChangedService;
				// Change events are listened to only after the outputs are enabled, so no update
				// can race the initial enable.
				analogOutputChangedService.Changed += OnChanged;
			}
			catch (Exception reason)
			{
				// The first recorded reason wins. The sequence task is still awaited, so a failed
				// enable returns only after the sequence has stopped.
				if (cancellationReason == null)
				{
					cancellationReason = reason;
				}
				TryCancel(cancellationSource);
			}
			await sequenceTask;
			// Turns a cancelled run into an OperationCanceledException, even if the sequence
			// itself ended quietly.
			linkedToken.ThrowIfCancellationRequested();
		}

		async Task WrapException(Func<Task> action)
		{
			try
			{
				await action();
			}
			catch (OperationCanceledException)
			{
				// Cancellations and already-translated exceptions pass through unchanged.
				throw;
			}
			catch (global::Velteto.CmcSwift.Applications.Services.TestSetException)
			{
				throw;
			}
			catch (global::Velteto.TestSetControl.BusinessInfrastructure.TestSetDisconnectedException ex)
			{
				// A disconnect during requested cancellation is swallowed, and the action then
				// counts as completed.
				if (!cancellation.IsCancellationRequested)
				{
					throw new global::Velteto.CmcSwift.Applications.Services.TestSetException("Analog outputs error: Disconnected", TestSetError.Disconnected, ex);
				}
			}
			catch (global::Velteto.TestSetControl.BusinessInfrastructure.TestSetException ex) when (ex.EngineErrorCode is EngineErrorCode.AmplifiersSwitchedOffBecauseOfEmergencyOff or EngineErrorCode.AmplifiersSwitchedOffBecauseOfDisarm)
			{
				throw new global::Velteto.CmcSwift.Applications.Services.TestSetException("Analog outputs error: AmplifiersSwitchedOffBecauseOfDisarmOrEmergencyOff", TestSetError.AmplifiersSwitchedOffBecauseOfDisarmOrEmergencyOff, ex);
			}
			catch (global::Velteto.TestSetControl.BusinessInfrastructure.TestSetException ex) when (ex.EngineErrorCode == EngineErrorCode.AmplifiersSwitchedOff)
			{
				throw new global::Velteto.CmcSwift.Applications.Services.TestSetException("Analog outputs error: AmplifierSwitchedOff", TestSetError.AmplifierSwitchedOff, ex);
			}
			catch (global::Velteto.TestSetControl.BusinessInfrastructure.TestSetException ex) when (ex.EngineErrorCode == EngineErrorCode.AmplifiersSwitchedOffBecauseOfOverTemperature || ex.EngineErrorCode == EngineErrorCode.OverTemperature)
			{
				throw new global::Velteto.CmcSwift.Applications.Services.TestSetException("Analog outputs error: AmplifierSwitchedOffOverTemperature", TestSetError.AmplifierSwitchedOffOverTemperature, ex);
			}
			catch (global::Velteto.TestSetControl.BusinessInfrastructure.TestSetException ex) when (ex.EngineErrorCode == EngineErrorCode.EventBufferOverrun)
			{
				throw new global::Velteto.CmcSwift.Applications.Services.TestSetException("Analog outputs error: EventBufferOverrun", TestSetError.EventBufferOverrun, ex);
			}
			catch (Exception ex)
			{
				// Any other failure is wrapped as Unknown. The filtered clauses above run in order
				// and are checked before this one.
				throw new global::Velteto.CmcSwift.Applications.Services.TestSetException("Analog outputs error: Unknown", TestSetError.Unknown, ex);
			}
		}

		async void OnChanged(object sender, AnalogOutputChangedEventArgs e)
		{
			if (firstChange == null)
			{
				firstChange = e;
			}
			// Yielding lets further events in the same burst find firstChange set and skip it. The
			// first handler to resume takes the pending change and clears it, so later handlers
			// find nothing to do.
			await Task.Yield();
			// Validation errors cancel the run and leave the pending change in place.
			if (Root.GetExecutionErrors().Any())
			{
				if (cancellationReason == null)
				{
					cancellationReason = new global::Velteto.CmcSwift.Applications.Services.TestSetException("Validation error occurred.", TestSetError.ValidationError, null);
				}
				TryCancel(cancellationSource);
				return;
			}
			if (firstChange != null)
			{
				AnalogOutputChangedEventArgs first = firstChange;
				firstChange = null;
				// A change taken while the test set is offline is dropped without an update.
				if (!(execTestSet?.IsOnline ?? false))
				{
					return;
				}
				try
				{
					await WrapException(() =>
					{
						// The marker of the change pairs the device's time with these values.
						analogOutputQueue.Enqueue((ExecutingState!, first));
						return SetAndEnableSystems(false, analogOutputChangedSignal, polCheckMode);
					});
				}
				catch (Exception reason)
				{
					// The exception is caught here because it cannot propagate out of an async
					// void handler to any awaiting caller.
					if (cancellationReason == null)
					{
						cancellationReason = reason;
					}
					TryCancel(cancellationSource);
				}
			}
		}
	}
}
