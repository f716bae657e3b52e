/*
 * Exposes device discovery and per-device client creation over a DeviceDiscoveryService and an
 * optional external device control. Found events from either source go through DeviceFoundCore
 * into one of two dictionaries keyed by device id. That raises DeviceAdded once per new id and
 * afterwards only refreshes the stored instance, while lost events just flag the entry
 * unavailable. Which dictionary a device sits in later decides whether the Create methods pass the
 * external control's client factories or null to CmepFactory.
 */
using Velteto.TestSetControl.Interfaces.ITsil;
using Velteto.TestSetControl.NTsil.CmepAdapter;
using Velteto.TestSetControl.NTsil.DnsSDAdapter.Logging;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using System.Waf.Foundation;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

internal sealed class DeviceControlAdapter : IDeviceControl
{
	/// <summary>
	/// Both types are handed to a single Start call, which opens one browse per type.
	/// </summary>
	private static readonly string[] serviceTypes = new string[] { "_velteto-sengc._tcp", "_velteto-engc._tcp" };
	private readonly DeviceDiscoveryService deviceDiscoveryService;
	private readonly IExternalDeviceControl externalDeviceControl;
	/// <summary>
	/// Holds devices from the built-in discovery service; externalDevices holds those reported by
	/// the external control, and entries are never removed from either.
	/// </summary>
	private readonly ConcurrentDictionary<string, TsilDeviceInfo> devices = new();
	private readonly ConcurrentDictionary<string, TsilDeviceInfo> externalDevices = new();

	public DeviceControlAdapter(IExternalDeviceControl externalDeviceControl, Action<Exception> errorCallback)
	{
		deviceDiscoveryService = new DeviceDiscoveryService
		{
			ErrorCallback = errorCallback
		};

		this.externalDeviceControl = externalDeviceControl;

		// Register event handlers
		deviceDiscoveryService.DeviceFound += DeviceDiscoveryServiceDeviceFound;
		deviceDiscoveryService.DeviceLost += DeviceDiscoveryServiceDeviceLost;

		// The external control is optional, since the factory defaults it to null, and then only
		// the built-in discovery feeds the adapter.
		if (externalDeviceControl != null)
		{
			externalDeviceControl.DeviceFound += ExternalDeviceDiscoveryServiceDeviceFound;
			externalDeviceControl.DeviceLost += ExternalDeviceDiscoveryServiceDeviceLost;
		}
	}

	public event EventHandler<GenericEventArgs<IDeviceInfo>> DeviceAdded;

	public async Task<DiscoveryStatus> StartDiscoveryAsync(bool useEthernet, bool useUsb)
	{
		try
		{
			// Mark all devices as unavailable
			foreach (var info in devices.Values)
			{
				// Devices found again after this Start pass through the update path of
				// DeviceFoundCore and become available; the rest stay unavailable. External
				// devices are not touched here.
				info.IsAvailable = false;
			}

			await deviceDiscoveryService.Start(serviceTypes).ConfigureAwait(false);
			Log.Default.Trace("Discovery started.");
			// Failures are returned as the general error of the status rather than thrown; an
			// all-null status means the browses started.
			return new DiscoveryStatus(null, null, null);
		}
		catch (Exception ex)
		{
			Log.Default.Error($"{nameof(StartDiscoveryAsync)}: {{0}}", ex);
			return new DiscoveryStatus(generalError: ex, ethError: null, usbError: null);
		}
	}

	/// <summary>
	/// Callers get control back before the stop has finished, and any failure is only logged.
	/// </summary>
	public async void StopDiscovery()
	{
		try
		{
			await deviceDiscoveryService.Stop().ConfigureAwait(false);
			Log.Default.Trace("Discovery stopped.");
		}
		catch (Exception ex)
		{
			Log.Default.Error($"{nameof(StopDiscovery)}: {{0}}", ex);
		}
	}

	public Task AddDeviceManually(string ipAddress)
	{
		throw new NotSupportedException();
	}

	public ICmepClient CreateCmepClient(IDeviceInfo device)
	{
		// Devices in externalDevices get the external control's factory; every other device passes
		// null to CmepFactory.
		return CmepFactory.CreateCmepClient(IsExternalDevice(device) ? externalDeviceControl?.CmepClientFactory : null);
	}

	public ICmeppClient CreateCmeppClient(IDeviceInfo device)
	{
		return CmepFactory.CreateCmeppClient(IsExternalDevice(device) ? externalDeviceControl?.CmeppClientFactory : null);
	}

	public ILogReader CreateLogReader(IDeviceInfo device)
	{
		return CmepFactory.CreateLogReader(IsExternalDevice(device) ? externalDeviceControl?.LapClientFactory : null);
	}

	public void Dispose()
	{
	}

	private bool IsExternalDevice(IDeviceInfo device)
	{
		// This works because the IDeviceInfo handed out by DeviceAdded is the same instance that
		// is stored in the dictionary.
		return externalDevices.Values.Contains(device);
	}

	private void DeviceDiscoveryServiceDeviceFound(object sender, DeviceFoundEventArgs e)
	{
		DeviceFoundCore(devices, e);
	}

	private void DeviceDiscoveryServiceDeviceLost(object sender, DeviceLostEventArgs e)
	{
		Log.Default.Trace("Discovery Device Lost {0}", e.DeviceId);
		// The entry stays in the dictionary, so a later find updates and reuses this same
		// instance.
		if (devices.TryGetValue(e.DeviceId, out TsilDeviceInfo info))
		{
			info.IsAvailable = false;
		}
	}

	private void ExternalDeviceDiscoveryServiceDeviceLost(object sender, DeviceLostEventArgs e)
	{
		Log.Default.Trace("Discovery External Device Lost {0}", e.DeviceId);
		if (externalDevices.TryGetValue(e.DeviceId, out TsilDeviceInfo info))
		{
			info.IsAvailable = false;
		}
	}

	private void ExternalDeviceDiscoveryServiceDeviceFound(object sender, DeviceFoundEventArgs e)
	{
		DeviceFoundCore(externalDevices, e);
	}

	private void DeviceFoundCore(ConcurrentDictionary<string, TsilDeviceInfo> target, DeviceFoundEventArgs e)
	{
		if (Log.Default.IsTraceEnabled())
		{
			Log.Default.Trace("Discovery Device Found {0}", e.DeviceInfo);
		}

		// Skip invalid device info
		if (!new TsilDeviceInfo(e.DeviceInfo).IsValid)
		{
			Log.Default.Error("Discovery Service Found: Incomplete data: {0}", e.DeviceInfo);
			return;
		}

		// Set only inside the add factory, so DeviceAdded fires for a new id and not on a refresh:
		// the first find of id X adds and raises it, and a second find of X only updates the
		// existing entry.
		bool added = false;

		// AddOrUpdate creates a new instance if the key doesn't exist
		var device = target.AddOrUpdate(
			e.DeviceInfo.DeviceId,
			_ => { added = true; return new TsilDeviceInfo(e.DeviceInfo) { IsAvailable = true }; },
			(id, info) => { info.DeviceInfo = e.DeviceInfo; info.IsAvailable = true; return info; });

		if (added)
		{
			// Raise adding event
			DeviceAdded?.Invoke(this, new GenericEventArgs<IDeviceInfo>(device));
		}
	}
}
