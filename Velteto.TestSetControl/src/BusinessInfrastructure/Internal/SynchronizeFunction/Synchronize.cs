using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
	/// <summary>
	/// Full-control variant: locks the time source resource, configures PTP or IRIG-B, initializes
	/// the clock once synced and reports error registers through callbacks.
	/// </summary>
	internal class Synchronize : SynchronizeBase, IExtendedSynchronize
	{
		private readonly PtpEngineCommands ptpEngineCommands;
		private readonly IrigBEngineCommands irigBEngineCommands;
		private readonly PollingTask ptpStatusPollingTask;
		private readonly PollingTask irigBScanPollingTask;
		private readonly PollingTask irigBStatusPollingTask;

		private bool isRunningAsMasterClock;
		private string clockId;
		private InternalSyncStatus internalSyncStatus;

		public Synchronize(IEngine engine, ResourceEngineCommands resourceEngineCommands,
			IStatusPollingService statusPollingService)
			: base(engine, resourceEngineCommands, statusPollingService)
		{
			ptpStatusPollingTask = new PollingTask(PtpStatusPollingTaskExecuted, new[] { "ptp:status?", "sys:status?(6)", "sys:timebase:status?" }, 1);
			irigBScanPollingTask = new PollingTask(IrigBScanPollingTaskExecuted, new[] { "irigb:dec:scan?" }, 1);
			irigBStatusPollingTask = new PollingTask(IrigBStatusPollingTaskExecuted, new[] { "sys:status?(9)", "sys:time:datetime?", "sys:timebase:status?" }, 1);

			statusPollingService.RegisterTask(ptpStatusPollingTask);
			statusPollingService.RegisterTask(irigBScanPollingTask);
			statusPollingService.RegisterTask(irigBStatusPollingTask);

			ptpEngineCommands = new PtpEngineCommands(engine);
			irigBEngineCommands = new IrigBEngineCommands(engine);
		}

		/// <summary>
		/// Gets a value indicating whether this test set is running as the master clock for the PTP session or if it is a slave.
		/// </summary>
		public bool IsRunningAsMasterClock
		{
			get => isRunningAsMasterClock;
			set => SetProperty(ref isRunningAsMasterClock, value);
		}

		/// <summary>
		/// Gets the clock ID of the GPS/PTP module.
		/// Returns <see langword="null"/> if the GPS/PTP module is not in sync.
		/// </summary>
		/// <remarks>
		/// The reason for providing no clock ID when the GPS/PTP module is not in sync is because the clock ID is meant to be a unique identifier of the test set.
		/// This would not be the case if the GPS/PTP module is yet to synchronize.
		/// </remarks>
		public string ClockId
		{
			get => clockId;
			set => SetProperty(ref clockId, value);
		}

		/// <summary>
		/// Gets or sets a callback to be executed when GpsPtpErrors changes.
		/// </summary>
		/// <remarks>
		/// To work correctly this must be set between Engine.RequestResource(Synchronize) and Engine.ReleaseResource(Synchronize).
		/// </remarks>
		public Action<GpsPtpErrors> StatusUpdatePtpCallback { get; set; }

		/// <summary>
		/// Gets or sets a callback to be executed when IrigBErrors changes.
		/// </summary>
		/// <remarks>
		/// To work correctly this must be set between Engine.RequestResource(Synchronize) and Engine.ReleaseResource(Synchronize).
		/// </remarks>
		public Action<IrigBErrors> StatusUpdateIrigBCallback { get; set; }

		private InternalSyncStatus InternalSyncStatus
		{
			get => internalSyncStatus;
			set
			{
				// Every status change re-runs ApplyStatus, which can set the status again; the
				// equality check stops equal reassignments from recursing.
				if (internalSyncStatus != value)
				{
					Log.Default.Trace(Engine.TestSetId, "Synchronize:InternalSyncStatus.set: from {0} to {1}", internalSyncStatus, value);
					internalSyncStatus = value;
					SynchronizationStatus = GetSynchronizationStatus(internalSyncStatus);
					if (SynchronizationStatus == SynchronizationStatus.Disabled)
					{
						// Master role and clock ID are only meaningful while synchronization is
						// active, so they are cleared whenever the status maps to Disabled.
						IsRunningAsMasterClock = false;
						ClockId = null;
					}
					ApplyStatus();
				}
			}
		}

		/// <summary>
		/// Request the Synchronize resource.
		/// </summary>
		/// <returns>A <see cref="Task"/> that returns when the resource has been requested.</returns>
		/// <remarks>
		/// The method acknowledges the app wants to configure the time source
		/// and changes resource state to SynchStatus.ReadyToConfigure.
		/// The method does not acknowledge that the app intends to use the time source,
		/// as this might be not wanted (e.g. other test set works as master clock).
		/// </remarks>
		public async Task RequestAsync()
		{
			VerifyAccess();
			Log.Default.Trace(Engine.TestSetId, "Synchronize:RequestAsync");
			try
			{
				// Locks time source 1; on any failure the lock is released without waiting and the
				// original exception is rethrown.
				await ResourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.TimeSource, 1));

				// assume resource is actually available
				InternalSyncStatus = InternalSyncStatus.ReadyToConfigure;
			}
			catch (Exception)
			{
				// Fire-and-forget release, so a failure inside the release cannot hide the
				// exception being rethrown.
				TaskHelper.NoWait(ReleaseAsync(), true);
				throw;
			}
		}

		/// <summary>
		/// Returns the internal test set clock's TAI offset from GPS time.
		/// </summary>
		/// <remarks>
		/// The command docs don't describe what is returned when PTP is not set up.
		/// Let's assume sth like 2048.
		/// If Clock_Synchronize.Request() has been applied, but no mode has been configured, GetTaiOffset should not throw.
		/// </remarks>
		public Task<int> GetTaiOffsetAsync()
		{
			VerifyAccess();
			Log.Default.Trace(Engine.TestSetId, "Synchronize:GetTaiOffsetAsync");
			return ptpEngineCommands.GetTaiOffsetAsync();
		}

		/// <summary>
		/// Configures the resource.
		/// </summary>
		/// <param name="mode">Mode of operation.</param>
		public Task ConfigureAsync(SynchronizationMode mode)
		{
			if (mode == SynchronizationMode.None)
			{
				throw new ArgumentException("SynchronizationMode.None is not allowed.");
			}

			return ConfigureCoreAsync(mode, null);
		}

		/// <summary>
		/// Configure PTP with custom configuration parameters.
		/// </summary>
		public Task ConfigureAsync(PtpConfig ptpConfig)
		{
			if (ptpConfig == null)
			{
				throw new ArgumentNullException(nameof(ptpConfig));
			}

			// NET board version 1 or lower cannot take custom PTP parameters; the default path
			// passes a null config instead.
			if (Engine.NetBoardVersion <= NetBoardVersion.NET1)
			{
				throw new InvalidOperationException("A custom PtpConfig requires NET-2");
			}

			return ConfigureCoreAsync(SynchronizationMode.Ptp, ptpConfig);
		}

		private async Task ConfigureCoreAsync(SynchronizationMode mode, PtpConfig ptpConfig)
		{
			VerifyAccess();

			Log.Default.Trace(Engine.TestSetId, "Synchronize:ConfigureAsync mode={0}", mode);

			/* Description of different time sync states:
			 *
			 * Enabled (bit 0):
			 * Set to 1 when GPS, PTP or IRIG-B is enabled.
			 * This state remains true even when the clock source is lost.
			 * Set to 0 when TSH AT is released and then TestSetControl is reconfigured.
			 *
			 * Timebase:
			 * Set to -1 when PTP or IRIG-B is enabled but not in sync.
			 * Set to 0 when PTP or IRIG-B is in sync or GPS is enabled.
			 * Stays at whatever value it was when TSH AT is released and then TestSetControl is reconfigured.
			 *
			 * TimePortSetting:
			 * Set to 0 when only GPS is enabled.
			 * Set to 1 when PTP or IRIG-B is enabled.
			 * This state remains as-is when the clock source is lost.
			 * This state reverts to 0 when PTP external master clock status changes while enabled.
			 * Set to 0 when TSH AT is released and then TestSetControl is reconfigured.
			 * 
			 * PtpStatus:
			 * Set to 0 when not enabled.
			 * Set to 4 when enabled.
			 * Set to 3 when in sync.
			 * This state remains at 3 when the clock source is lost.
			 * Set: 0 when TSH AT is released and then TestSetControl is reconfigured
			 * 
			 * PtpConfig (not within tsh time sync):
			 * This state remains as it were when the clock source lost.
			 * Set to 0 when TSH AT is released and TestSetControl is reconfigured.
			 * 
			 * IrigBStatus:
			 * Set to 1 when in sync.
			 * Set to 2 when listening at least once, even while in sync or when clock source is lost.
			 * Set: 0 when TSH AT is released and then TestSetControl is reconfigured.
			 * 
			 * IrigBScanAvailable:
			 * Set to 1 when IrigB is enabled.
			 * Set once a "candidate" IRIG-B source has been identified.
			 * Set to 0 when TSH AT is released and then TestSetControl is reconfigured.
			 */

			DisablePollingTasks();
			// Configuring makes ApplyStatus return early, so no polling starts until the hardware
			// commands have finished.
			InternalSyncStatus = InternalSyncStatus.Configuring;
			try
			{
				if (mode == SynchronizationMode.Ptp)
				{
					await ptpEngineCommands.ConfigureAsync(ptpConfig);
					SynchronizationMode = SynchronizationMode.Ptp;
					InternalSyncStatus = InternalSyncStatus.Listening;
					return;
				}

				if (mode == SynchronizationMode.IrigB)
				{
					await irigBEngineCommands.ConfigureAsync();
					SynchronizationMode = SynchronizationMode.IrigB;
					// IRIG-B starts as NotConnected; ApplyIrigBStatus then reconfigures the
					// module, moves to Listening and starts the scan poll.
					InternalSyncStatus = InternalSyncStatus.NotConnected;
					return;
				}
				throw new ArgumentException("Unknown SynchronizationMode.");
			}
			catch (Exception)
			{
				// A configuration failure releases the resource, which resets the status to
				// Disabled and the mode to None before the exception reaches the caller.
				TaskHelper.NoWait(ReleaseAsync(), true);
				throw;
			}
		}

		/// <summary>
		/// Gets the current date and time.
		/// </summary>
		public Task<DateTime> GetDateTimeAsync()
		{
			VerifyAccess();

			Log.Default.Trace(Engine.TestSetId, "Synchronize:GetDateTimeAsync");
			return TimeSourceEngineCommands.GetDateTimeAsync();
		}

		public override Task ReleaseAsync()
		{
			VerifyAccess();

			Log.Default.Trace(Engine.TestSetId, "Synchronize:ReleaseAsync");
			// Setting Disabled first stops all polling and clears mode, master role and clock ID
			// before the lock is given up.
			InternalSyncStatus = InternalSyncStatus.Disabled;
			return ResourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.TimeSource, 1));
		}

		/// <summary>
		/// async void: exceptions thrown before the first await, such as parse failures on bad
		/// replies, are not observed by the caller.
		/// </summary>
		private async void PtpStatusPollingTaskExecuted(IReadOnlyList<string> results)
		{
			// Unconfigured - do nothing
			if (InternalSyncStatus == InternalSyncStatus.Disabled)
			{
				return;
			}

			(InternalSyncStatus, bool) syncStatus = PtpEngineCommands.ParseSynchronizationStatus(results[0]);
			var internalStatus = syncStatus.Item1;
			var isMasterClock = syncStatus.Item2;
			// Always true unless the reply is ReadyToInitialize; that value is applied only when
			// it ranks above the current status, so the status does not fall back from
			// Initializing or Synchronized.
			if (internalStatus != InternalSyncStatus.ReadyToInitialize || internalStatus > InternalSyncStatus)
			{
				InternalSyncStatus = internalStatus;
			}

			IsRunningAsMasterClock = isMasterClock;
			// The second field of the PTP status reply is taken as the clock ID.
			ClockId = SC.ParseResult(results[0])[1];

			var statusRegisterValue = (GpsPtpErrors) SC.ParseUInt(SC.ParseResult(results[1])[0]);
			if (statusRegisterValue != GpsPtpErrors.None)
			{
				Log.Default.Warn("GpsPtpErrors: {0}", statusRegisterValue);
			}
			StatusUpdatePtpCallback?.Invoke(statusRegisterValue);

			var timebaseStatus = SC.ParseInt(SC.ParseResult(results[2])[1]);
			// Timebase 0 while Synchronized means the time source was reset; initializing again
			// restores it, and failures are only logged.
			if (timebaseStatus == 0 && InternalSyncStatus == InternalSyncStatus.Synchronized)
			{
				try
				{
					Log.Default.Trace(Engine.TestSetId, "Synchronize:PtpStatusPollingTaskExecuted Initialize PTP");
					await ptpEngineCommands.InitializeAsync();
				}
				catch (Exception e)
				{
					Log.Default.Warn(Engine.TestSetId, "Synchronize:PtpStatusPollingTaskExecuted, exception during initialize: {0}", e);
				}
			}
		}

		private void IrigBScanPollingTaskExecuted(IReadOnlyList<string> results)
		{
			// Unconfigured - do nothing
			if (InternalSyncStatus == InternalSyncStatus.Disabled)
			{
				return;
			}

			// May generate an error immediately (E-000)
			// So don't throw in this method
			if (IrigBEngineCommands.ParseScanResult(results[0]))
			{
				irigBScanPollingTask.IsEnabled = false;
				InternalSyncStatus = InternalSyncStatus.Uncalibrated;
			}
		}

		private async void IrigBStatusPollingTaskExecuted(IReadOnlyList<string> results)
		{
			// Unconfigured - do nothing
			if (InternalSyncStatus == InternalSyncStatus.Disabled)
			{
				return;
			}

			var internalStatus = IrigBEngineCommands.ParseSynchronizationStatus(results[0], results[1]);
			// A drop from Synchronized to Listening means the module was unplugged; NotConnected
			// makes ApplyIrigBStatus reconfigure it once it comes back.
			if (InternalSyncStatus == InternalSyncStatus.Synchronized && internalStatus == InternalSyncStatus.Listening)
			{
				// This only happens when synced, connected to Auto IRIG-B module and then disconnected
				InternalSyncStatus = InternalSyncStatus.NotConnected;
			}
			else if (internalStatus != InternalSyncStatus.ReadyToInitialize || internalStatus > InternalSyncStatus)
			{
				InternalSyncStatus = internalStatus;
			}

			// Do this quite late - first update the status and all, then if we need to produce an event notification, do that.
			var statusRegisterValue = (IrigBErrors) SC.ParseUInt(SC.ParseResult(results[0])[0]);
			// Logged at warning level on every poll, even when no error bit is set; the callback
			// also fires on every poll.
			Log.Default.Warn("IrigBErrors: {0}", statusRegisterValue);
			StatusUpdateIrigBCallback?.Invoke(statusRegisterValue);

			// 2nd to last field: 0 if time source has been initialized
			var timebaseStatus = SC.ParseInt(SC.ParseResult(results[2])[1]);
			if (timebaseStatus == 0 && InternalSyncStatus == InternalSyncStatus.Synchronized)
			{
				try
				{
					Log.Default.Trace(Engine.TestSetId, "Synchronize:IrigBStatusPollingTaskExecuted Initialize Irig-B");
					// Polled re-initialization passes false, unlike the first initialization in
					// ApplyIrigBStatus, which passes true.
					await irigBEngineCommands.InitializeAsync(false);
				}
				catch (Exception e)
				{
					Log.Default.Warn(Engine.TestSetId, "Synchronize:IrigBStatusPollingTaskExecuted, exception during initialize: {0}", e);
				}
			}
		}

		protected override void OnOffline(EventArgs e)
		{
			InternalSyncStatus = InternalSyncStatus.Disabled;
			base.OnOffline(e);
		}

		protected override void ApplyStatus()
		{
			// Mid-configuration transitions must not start or stop polling; ConfigureCoreAsync
			// sets the final status itself.
			if (internalSyncStatus == InternalSyncStatus.Configuring)
			{
				return;
			}

			// Unconfigured - do nothing
			if (InternalSyncStatus == InternalSyncStatus.Disabled)
			{
				DisablePollingTasks();
				SynchronizationMode = SynchronizationMode.None;
				AvailableSynchronizationModes = EmptyAvailableSynchronizationModes;
				return;
			}

			Log.Default.Trace(Engine.TestSetId, "Synchronize:ApplyStatus enable AvailableSynchronizationPollingTask");
			AvailableSynchronizationPollingTask.IsEnabled = true;
			if (SynchronizationMode == SynchronizationMode.Ptp)
			{
				ApplyPtpStatus();
			}
			else if (SynchronizationMode == SynchronizationMode.IrigB)
			{
				ApplyIrigBStatus();
			}
		}

		private void DisablePollingTasks()
		{
			// The available-modes task is used as the marker that polling is on; if it is already
			// off, the other tasks are assumed off too.
			if (!AvailableSynchronizationPollingTask.IsEnabled)
			{
				return;
			}

			Log.Default.Trace(Engine.TestSetId, "Synchronize:DisablePollingTasks");
			AvailableSynchronizationPollingTask.IsEnabled = false;
			irigBStatusPollingTask.IsEnabled = false;
			ptpStatusPollingTask.IsEnabled = false;
			irigBScanPollingTask.IsEnabled = false;
		}

		/// <summary>
		/// async void called from the status setter: the setter returns before initialization
		/// finishes, and later states are applied from the continuation.
		/// </summary>
		private async void ApplyPtpStatus()
		{
			Log.Default.Trace(Engine.TestSetId, "Synchronize:ApplyPtpStatus InternalSyncStatus is {0}", InternalSyncStatus);
			if (InternalSyncStatus == InternalSyncStatus.Listening)
			{
				ptpStatusPollingTask.IsEnabled = true;
				return;
			}

			if (InternalSyncStatus == InternalSyncStatus.ReadyToInitialize)
			{
				InternalSyncStatus = InternalSyncStatus.Initializing;
				try
				{
					Log.Default.Trace(Engine.TestSetId, "Synchronize:ApplyPtpStatus Initialize PTP");
					await ptpEngineCommands.InitializeAsync();
					InternalSyncStatus = InternalSyncStatus.Synchronized;
				}
				catch (Exception e)
				{
					Log.Default.Trace(Engine.TestSetId, "Synchronize:ApplyPtpStatus exception - do nothing with that, set InternalSyncStatus to {0}: {1}", InternalSyncStatus.Listening, e);
					InternalSyncStatus = InternalSyncStatus.Listening;
				}

				try
				{
					if (Log.Default.IsTraceEnabled())
					{
						Log.Default.Trace("Synchronize:ApplyPtpStatus current datetime of the test set: {0}", await GetDateTimeAsync());
					}
				}
				catch
				{
					// yeah, that happens occasionally, so what
				}
			}
		}

		private async void ApplyIrigBStatus()
		{
			// IRIG-B missing from the available modes counts as the module being disconnected; the
			// status stays NotConnected until the modes poll reports it again.
			if (!AvailableSynchronizationModes.Contains(SynchronizationMode.IrigB))
			{
				InternalSyncStatus = InternalSyncStatus.NotConnected;
				irigBScanPollingTask.IsEnabled = false;
				irigBStatusPollingTask.IsEnabled = false;
				StatusUpdateIrigBCallback?.Invoke(IrigBErrors.CmIrigBDeviceNotConnectedToCmc);
				return;
			}

			if (InternalSyncStatus == InternalSyncStatus.NotConnected)
			{
				irigBStatusPollingTask.IsEnabled = false;
				try
				{
					// reconfigure for safety, because on connection the CMIRIGB module is always in default mode (i.e. scans, doesn't sync)
					await irigBEngineCommands.ConfigureAsync();
				}
				catch (Exception)
				{
					// Can't do much here - possibly Invalid Operation Error
					return;
				}
				// Listening plus the scan poll waits for a candidate source; the scan result then
				// moves the status to Uncalibrated, which starts the status poll.
				InternalSyncStatus = InternalSyncStatus.Listening;
				irigBScanPollingTask.IsEnabled = true;
				return;
			}

			if (InternalSyncStatus == InternalSyncStatus.Uncalibrated)
			{
				irigBStatusPollingTask.IsEnabled = true;
				return;
			}

			if (InternalSyncStatus == InternalSyncStatus.ReadyToInitialize)
			{
				InternalSyncStatus = InternalSyncStatus.Initializing;
				try
				{
					// The first initialization passes true; on failure the status falls back to
					// Listening instead of throwing, because this runs as async void.
					await irigBEngineCommands.InitializeAsync(true);
					InternalSyncStatus = InternalSyncStatus.Synchronized;
				}
				catch (Exception)
				{
					InternalSyncStatus = InternalSyncStatus.Listening;
				}
			}
		}
	}
}
