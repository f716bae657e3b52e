/*
 * ReadOnlySynchronize tracks a test set's time synchronization without configuring it. It
 * registers four polling tasks: one for the time sync mode, one for PTP status, one for IRIG-B
 * status and one for the status register. Each poll result is fed to ApplyInternalSyncStatus,
 * which stores the new internal status and derives SynchronizationStatus from it. It then calls
 * ApplyStatus, which turns polling tasks on or off for the current mode and status. ApplyStatus
 * can call ApplyInternalSyncStatus again. Request starts mode polling, Release stops everything,
 * and a mode change restarts the state machine from Listening or Disabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
	/// <summary>
	/// Synchronize;
	/// without ConfigureAsync and other App-only commands. 
	/// </summary>
	internal class ReadOnlySynchronize : SynchronizeBase, IReadOnlySynchronize
	{
		/// <summary>
		/// Of the four tasks, only Request and Release switch this one on and off;
		/// DisablePollingTasks leaves it running unless modeTaskToo is set.
		/// </summary>
		private readonly PollingTask timeSyncModePollingTask;
		/// <summary>
		/// Changed only through ApplyInternalSyncStatus, so every change also updates
		/// SynchronizationStatus and reruns ApplyStatus.
		/// </summary>
		private InternalSyncStatus internalSyncStatus;
		private readonly PollingTask ptpStatusPollingTask;
		private readonly PollingTask statusPollingTask;
		private readonly PollingTask irigBStatusPollingTask;
		/// <summary>
		/// Set while IRIG-B is Listening. It stays set until the mode poll reports IrigB or
		/// DisablePollingTasks clears it.
		/// </summary>
		private bool irigBScanActive;

		public ReadOnlySynchronize(IEngine engine, ResourceEngineCommands resourceEngineCommands,
			IStatusPollingService statusPollingService)
			: base(engine, resourceEngineCommands, statusPollingService)
		{
			// The callbacks index results in the same order as these commands, so results[1] in
			// the PTP and IRIG-B callbacks is the timebase status reply.
			timeSyncModePollingTask = new PollingTask(TimeSyncModePollingTaskExecuted, new[] { "sys:time:def?" }, 1);
			ptpStatusPollingTask = new PollingTask(PtpStatusPollingTaskExecuted, new[] { "ptp:status?", "sys:timebase:status?" }, 1);
			irigBStatusPollingTask = new PollingTask(IrigBStatusPollingTaskExecuted, new[] { "sys:status?(9)", "sys:timebase:status?" }, 1);
			statusPollingTask = new PollingTask(StatusPollingTaskExecuted, new[] { "sys:status?" }, 1);

			statusPollingService.RegisterTask(timeSyncModePollingTask);
			statusPollingService.RegisterTask(ptpStatusPollingTask);
			statusPollingService.RegisterTask(statusPollingTask);
			statusPollingService.RegisterTask(irigBStatusPollingTask);
		}

		/// <summary>
		/// Enable polling of time synchronization mode.
		/// </summary>
		/// <remarks>
		/// If the app cannot figure out by polling that another test set has already requested the time source, it is the application's responsibility to remember the owner of time source.
		/// </remarks>
		public void Request()
		{
			// If the status is already ReadyToConfigure, ApplyInternalSyncStatus returns early and
			// ApplyStatus does not run.
			timeSyncModePollingTask.IsEnabled = true;
			// another test set can still get the time source
			// no real status change for this test set, so no event
			// simply, assume ready-to-configure until the sync mode mode says otherwise
			ApplyInternalSyncStatus(InternalSyncStatus.ReadyToConfigure);
		}

		public void Release()
		{
			// Unlike a mode change, release also stops mode polling, so nothing is polled
			// afterwards.
			DisablePollingTasks(modeTaskToo: true);
			ApplyInternalSyncStatus(InternalSyncStatus.Disabled);
		}

		public override Task ReleaseAsync()
		{
			Release();
			// Release is synchronous, so an already completed task is returned.
			return Task.FromResult(0);
		}

		public Task<bool> IsSynchronizationResourceAvailableAsync()
		{
			// Only queries whether time source resource 1 is unlocked; it does not lock it.
			return ResourceEngineCommands.IsResourceUnlockedAsync(new Resource(ResourceGroup.TimeSource, 1));
		}

		/// <remarks>
		/// Applies to both internal and external changes of mode.
		/// </remarks>
		protected override void OnSynchronizationModeChanged()
		{
			Log.Default.Trace("ReadonlySynchronize.OnSynchronizationModeChanged: Mode: {0}", SynchronizationMode);
			// Any mode change restarts the state machine: all status polling stops and the status
			// becomes Listening, or Disabled for mode None.
			DisablePollingTasks();
			// Moving to Listening runs ApplyStatus. In Ptp mode this enables PTP status polling;
			// in IrigB mode it arms the scan flag instead.
			ApplyInternalSyncStatus(SynchronizationMode == SynchronizationMode.None ? InternalSyncStatus.Disabled : InternalSyncStatus.Listening);
		}

		protected override void ApplyStatus()
		{
			switch (internalSyncStatus)
			{
				case InternalSyncStatus.Disabled:
					DisablePollingTasks();
					SynchronizationMode = SynchronizationMode.None;
					AvailableSynchronizationModes = EmptyAvailableSynchronizationModes;
					break;
				default:
					// Every status other than Disabled keeps available-modes polling on. Modes
					// other than Ptp and IrigB get nothing more.
					AvailableSynchronizationPollingTask.IsEnabled = true;
					switch (SynchronizationMode)
					{
						case SynchronizationMode.Ptp:
							ApplyPtpStatus();
							break;
						case SynchronizationMode.IrigB:
							ApplyIrigBStatus();
							break;
					}
					break;
			}
		}

		private void TimeSyncModePollingTaskExecuted(IReadOnlyList<string> results)
		{
			try
			{
				// The first field of the mode reply is mapped to a mode. Any failure while parsing
				// or mapping falls back to None.
				var raw = SC.ParseResult(results[0]);
				SynchronizationMode = TimeSourceEngineCommands.GetSynchronizationMode(SC.ParseInt(raw[0]));
			}
			catch (Exception e)
			{
				Log.Default.Error(e, Engine.TestSetId, "ReadOnlySynchronize: Exception when trying to set time synchronization mode");
				SynchronizationMode = SynchronizationMode.None;
			}
			// The mode poll confirms IrigB while the scan is armed. Forcing Uncalibrated reruns
			// ApplyStatus even when the status is unchanged, so ApplyIrigBStatus enables IRIG-B
			// status polling.
			if (irigBScanActive && SynchronizationMode == SynchronizationMode.IrigB)
			{
				// detected, switch off scan to activate
				// this shouldn't be turned on at a late stage; e.g. PTP should not be running at the same time 
				irigBScanActive = false;
				ApplyInternalSyncStatus(InternalSyncStatus.Uncalibrated, force: true);
			}
		}

		private void PtpStatusPollingTaskExecuted(IReadOnlyList<string> results)
		{
			// A timebase status of Synchronized overrides the status parsed from the PTP reply.
			var internalStatus = PtpEngineCommands.ParseSynchronizationStatus(results[0]).Item1;
			var sourceStatus = TimeSourceEngineCommands.GetSynchronizationStatus(SC.ParseInt(SC.ParseResult(results[1])[1]));
			ApplyInternalSyncStatus(sourceStatus == SynchronizationStatus.Synchronized ? InternalSyncStatus.Synchronized : internalStatus);
			// Once synchronized, only the status register is watched; StatusPollingTaskExecuted
			// brings PTP polling back on an error.
			if (internalSyncStatus == InternalSyncStatus.Synchronized)
			{
				Log.Default.Trace("ReadOnlySynchronize.PtpStatusPollingTaskExecuted: disable ptpStatusPolling, enable GPS/PTP status register polling");
				ptpStatusPollingTask.IsEnabled = false;
				statusPollingTask.IsEnabled = true;
			}
		}

		private void StatusPollingTaskExecuted(IReadOnlyList<string> results)
		{
			try
			{
				// None, or a value without either error flag, leaves the state untouched.
				var statusRegisterValue = (PrimaryStatusRegister) SC.ParseUInt(SC.ParseResult(results[0])[0]);
				if (statusRegisterValue != PrimaryStatusRegister.None)
				{
					bool irigbErrors = statusRegisterValue.HasFlag(PrimaryStatusRegister.IrigBErrors);
					bool gpsptpErrors = statusRegisterValue.HasFlag(PrimaryStatusRegister.GpsPtpErrors);
					if (!gpsptpErrors && !irigbErrors)
					{
						return;
					}

					if (SynchronizationMode == SynchronizationMode.Ptp && gpsptpErrors)
					{
						// Only errors that match the current mode count; for example, IrigBErrors
						// while in Ptp mode are ignored.
						HandleTimeSourceErrorAsync(ptpStatusPollingTask);
					}
					else if (SynchronizationMode == SynchronizationMode.IrigB && irigbErrors)
					{
						HandleTimeSourceErrorAsync(irigBStatusPollingTask);
					}
				}
			}
			catch (TestSetDisconnectedException)
			{
			}
			catch (Exception e)
			{
				Log.Default.Trace("ReadOnlySynchronize: exception while handling status polling results: {0}", e);
			}
		}

		private void HandleTimeSourceErrorAsync(PollingTask taskToEnable)
		{
			// The status is changed first, because ApplyStatus may toggle tasks; the task switches
			// that follow then take effect last.
			ApplyInternalSyncStatus(InternalSyncStatus.ReadyToConfigure);
			taskToEnable.IsEnabled = true;
			statusPollingTask.IsEnabled = false;
		}

		private void ApplyPtpStatus()
		{
			// Every status other than Listening leaves the PTP tasks as they are.
			if (internalSyncStatus == InternalSyncStatus.Listening)
			{
				Log.Default.Trace("ReadOnlySynchronize.ApplyPtpStatus: enable ptpStatusPolling");
				ptpStatusPollingTask.IsEnabled = true;
				return;
			}
		}

		private void IrigBStatusPollingTaskExecuted(IReadOnlyList<string> results)
		{
			try
			{
				var irigStatusRaw = results[0];
				var timeSourceStatusRaw = results[1];
				var status = IrigBEngineCommands.GetSynchronizationStatus(irigStatusRaw, timeSourceStatusRaw);
				// Any status the parser returns is applied; an OverflowException maps to
				// NotConnected.
				ApplyInternalSyncStatus(status);
			}
			catch (OverflowException)
			{
				// InvalidOperation command results in `OE`.
				ApplyInternalSyncStatus(InternalSyncStatus.NotConnected);
			}
		}

		/// <summary>
		/// force reruns ApplyStatus for an unchanged status. For example, a second Uncalibrated
		/// without force returns at once.
		/// </summary>
		private void ApplyInternalSyncStatus(InternalSyncStatus status, bool force = false)
		{
			if (!force && internalSyncStatus == status)
			{
				return;
			}

			Log.Default.Trace(Engine.TestSetId, "ReadOnlySynchronize: internalSyncStatus changes from {0} to {1}", internalSyncStatus, status);
			internalSyncStatus = status;
			SynchronizationStatus = GetSynchronizationStatus(internalSyncStatus);
			ApplyStatus();
		}

		private void DisablePollingTasks(bool modeTaskToo = false)
		{
			AvailableSynchronizationPollingTask.IsEnabled = false;
			ptpStatusPollingTask.IsEnabled = false;
			statusPollingTask.IsEnabled = false;
			irigBStatusPollingTask.IsEnabled = false;
			// Clearing the flag stops an earlier scan from forcing Uncalibrated after a reset.
			irigBScanActive = false;
			if (modeTaskToo)
			{
				timeSyncModePollingTask.IsEnabled = false;
			}
		}

		private void ApplyIrigBStatus()
		{
			if (internalSyncStatus == InternalSyncStatus.Listening)
			{
				// Waits for the mode poll to report IrigB instead of polling IRIG-B status.
				irigBStatusPollingTask.IsEnabled = false;
				irigBScanActive = true;
				return;
			}

			if (internalSyncStatus == InternalSyncStatus.Uncalibrated)
			{
				irigBStatusPollingTask.IsEnabled = true;
				return;
			}

			if (internalSyncStatus == InternalSyncStatus.ReadyToInitialize)
			{
				// Steps through Initializing to Synchronized by nested calls. The Synchronized
				// step reruns ApplyStatus, which hands over to status register polling, and an
				// exception falls back to Listening.
				ApplyInternalSyncStatus(InternalSyncStatus.Initializing);
				try
				{
					ApplyInternalSyncStatus(InternalSyncStatus.Synchronized);
				}
				catch (Exception)
				{
					ApplyInternalSyncStatus(InternalSyncStatus.Listening);
				}
			}
			else if (internalSyncStatus == InternalSyncStatus.Synchronized)
			{
				// This is the same handover as PTP: detailed polling stops and status register
				// polling starts.
				irigBStatusPollingTask.IsEnabled = false;
				statusPollingTask.IsEnabled = true;
			}
		}
	}
}
