/*
 * Browses for DNS-SD services through Android's NsdManager and reports them as DeviceFound and
 * DeviceLost events. Start opens one discovery listener per service type while holding a multicast
 * lock, and it completes once every browse reports started; Stop stops them all and releases the
 * lock. Found services are resolved one at a time through a queue. Each resolved host becomes an
 * IPAddress and its TXT attributes a dictionary before DeviceDiscoveryHelper builds the event
 * data. The service name serves as the device id in both found and lost events, which lets
 * consumers match them.
 */
using Android.Net;
using Android.Net.Nsd;
using Android.Net.Wifi;
using Java.Net;
using Velteto.TestSetControl.NTsil.DnsSDAdapter.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Application = Android.App.Application;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

/// <summary>
/// Discovers Finetune measuring devices
/// </summary>
internal class DeviceDiscoveryService
{
	/// <summary>
	/// Lazy, so the system services are fetched from Application.Context on first use rather than
	/// at construction.
	/// </summary>
	private readonly Lazy<NsdManager> nsdManager;
	private readonly Lazy<ConnectivityManager> connectivityManager;
	private readonly List<DiscoveryListener> discoveryListeners;
	private readonly Lazy<WifiManager.MulticastLock> multicastLock;
	private volatile bool isSearching;
	/// <summary>
	/// NSD handles one resolve at a time, so services found while a resolve runs wait here.
	/// </summary>
	private readonly Queue<NsdServiceInfo> pendingResolves = new Queue<NsdServiceInfo>();
	private bool isResolving;

	// How to implement a using Multicast_Lock
	// - http://stackoverflow.com/a/6164197
	// - http://stackoverflow.com/a/9903025

	/// <summary>
	/// Initializes a new instance of the <see cref="DeviceDiscoveryService"/> class
	/// </summary>
	public DeviceDiscoveryService()
	{
		nsdManager = new Lazy<NsdManager>(() => (NsdManager)Application.Context.GetSystemService(global::Android.Content.Context.NsdService));
		connectivityManager = new Lazy<ConnectivityManager>(() => (ConnectivityManager)Application.Context.GetSystemService(global::Android.Content.Context.ConnectivityService));
		discoveryListeners = new List<DiscoveryListener>();
		multicastLock = new Lazy<WifiManager.MulticastLock>(() => ((WifiManager)Application.Context.GetSystemService(global::Android.Content.Context.WifiService)).CreateMulticastLock("DeviceDiscoveryService"));
	}

	/// <summary>
	/// Error event handler. Some exception at runtime.
	/// </summary>
	public Action<Exception> ErrorCallback { get; init; }

	/// <summary>
	/// Event occurring when a device is found.
	/// </summary>
	public event EventHandler<DeviceFoundEventArgs> DeviceFound;

	/// <summary>
	/// Event occurring when the device is lost.
	/// </summary>
	public event EventHandler<DeviceLostEventArgs> DeviceLost;

	/// <summary>
	/// Start discovery service.
	/// </summary>
	/// <param name="serviceTypes"></param>
	/// <returns></returns>
	public async Task Start(IReadOnlyList<string> serviceTypes)
	{
		// A second Start while searching, including one whose browses are still starting, returns
		// at once because the flag is set before the first await.
		if (isSearching)
			return;

		isSearching = true;
		// The lock taken here is released only in Stop's finally, which the failure path below
		// also reaches.
		multicastLock.Value.Acquire();
		var listeners = new List<DiscoveryListener>();
		var startTasks = new List<Task>();
		try
		{
			await Task.WhenAll(serviceTypes.Select(x =>
			{
				var completionSource = new TaskCompletionSource<object>();
				var discoveryListener = CreateDiscoveryListener();
				listeners.Add(discoveryListener);
				startTasks.Add(completionSource.Task);
				// Listeners are kept so Stop can stop them; those whose start fails are dropped
				// again below.
				discoveryListeners.Add(discoveryListener);

				// TrySet is used so a repeated or late callback does not throw on an already
				// completed source.
				discoveryListener.DiscoveryStarted = (_) => completionSource.TrySetResult(null);
				discoveryListener.StartDiscoveryFailed = (_, errorCode) => completionSource.TrySetException(new InvalidOperationException("DiscoverServices: " + errorCode));

				nsdManager.Value.DiscoverServices(x, NsdProtocol.DnsSd, discoveryListener);

				return completionSource.Task;
			})).ConfigureAwait(false);
		}
		catch (Exception)
		{
			// Stops the browses that did start, which also undoes the running flag and the lock so
			// a later Start can try again.
			for (var i = 0; i < listeners.Count; i++)
			{
				// A browse that failed, or that never reported back because DiscoverServices
				// threw, leaves its task not successfully completed, so its listener is dropped
				// before Stop calls StopServiceDiscovery on the rest.
				if (!startTasks[i].IsCompletedSuccessfully)
					discoveryListeners.Remove(listeners[i]);
			}
			await Stop().ConfigureAwait(false);
			throw;
		}
		finally
		{
			// Only the start callbacks are cleared, so later platform callbacks cannot touch these
			// completion sources, while ServiceFound and ServiceLost stay wired.
			foreach (var discoveryListener in listeners)
			{
				discoveryListener.DiscoveryStarted = null;
				discoveryListener.StartDiscoveryFailed = null;
			}
		}
	}

	/// <summary>
	/// Stop discovery service
	/// </summary>
	public async Task Stop()
	{
		if (!isSearching)
			return;

		isSearching = false;
		// The listeners are copied and the list is cleared before awaiting. A failed stop is
		// rethrown by WhenAll only after all stops settle, and the finally still releases the
		// lock.
		var listeners = discoveryListeners.ToArray();
		discoveryListeners.Clear();
		try
		{
			await Task.WhenAll(listeners.Select(x =>
			{
				var completionSource = new TaskCompletionSource<object>();

				x.DiscoveryStopped = (_) => completionSource.TrySetResult(null);
				x.StopDiscoveryFailed = (_, errorCode) => completionSource.TrySetException(new InvalidOperationException("StopServiceDiscovery: " + errorCode));

				nsdManager.Value.StopServiceDiscovery(x);

				return completionSource.Task;
			})).ConfigureAwait(false);
		}
		finally
		{
			foreach (var x in listeners)
			{
				x.DiscoveryStopped = null;
				x.StopDiscoveryFailed = null;
			}

			multicastLock.Value.Release();
		}
	}

	protected void RaiseDeviceFound(DeviceFoundEventArgs e)
	{
		Log.Default.Info("DeviceFound: {0}: {1}", e.DeviceInfo.DeviceId, e.DeviceInfo.IPAddress);
		DeviceFound?.Invoke(this, e);
	}

	protected void RaiseDeviceLost(DeviceLostEventArgs e)
	{
		Log.Default.Info("DeviceLost: {0}", e.DeviceId);
		DeviceLost?.Invoke(this, e);
	}

	private void ServiceFound(NsdServiceInfo serviceInfo)
	{
		if (serviceInfo == null)
			return;
		Log.Default.Trace("Android: Resolve service. name: " + serviceInfo.ServiceName + "; type: " + serviceInfo.ServiceType);
		// The queue and isResolving change only under this lock, so a service found while
		// ResolveNext empties the queue either gets queued in time or starts its own resolve.
		lock (pendingResolves)
		{
			if (isResolving)
			{
				pendingResolves.Enqueue(serviceInfo);
				return;
			}

			isResolving = true;
		}

		// The resolve call is made outside the lock.
		Resolve(serviceInfo);
	}

	private void Resolve(NsdServiceInfo serviceInfo)
	{
		nsdManager.Value.ResolveService(serviceInfo, new ResolveListener(
			(info, errorCode) =>
			{
				ServiceResolveFailed(info, errorCode);
				ResolveNext();
			},
			info =>
			{
				// ResolveNext runs even if ServiceResolved or a DeviceFound handler throws;
				// otherwise isResolving would stay true and queued services would never resolve.
				try
				{
					ServiceResolved(info);
				}
				finally
				{
					ResolveNext();
				}
			}));
	}

	/// <summary>
	/// For example, if A is resolving while B and C are queued, finishing A resolves B, then C, and
	/// finishing C finds the queue empty and clears isResolving.
	/// </summary>
	private void ResolveNext()
	{
		NsdServiceInfo next;
		lock (pendingResolves)
		{
			if (pendingResolves.Count == 0)
			{
				isResolving = false;
				return;
			}

			next = pendingResolves.Dequeue();
		}

		Resolve(next);
	}

	private void ServiceLost(NsdServiceInfo serviceInfo)
	{
		if (serviceInfo == null)
			return;

		// The service name is the id here, matching the DeviceId that ServiceResolved passes to
		// DeviceDiscoveryHelper.Create.
		RaiseDeviceLost(new DeviceLostEventArgs(serviceInfo.ServiceName));
	}

	private DiscoveryListener CreateDiscoveryListener()
	{
		return new DiscoveryListener
		{
			ServiceFound = ServiceFound,
			ServiceLost = ServiceLost
		};
	}

	private void ServiceResolveFailed(NsdServiceInfo serviceInfo, [global::Android.Runtime.GeneratedEnum] NsdFailure errorCode)
	{
		TrackError("Android: ServiceResolveFailed: " + serviceInfo?.ServiceName + "; Error: " + errorCode);
	}

	private void ServiceResolved(NsdServiceInfo serviceInfo)
	{
		var hostAddress = serviceInfo?.Host;
		if (serviceInfo == null || hostAddress == null)
			return;

		// IPv6 addresses keep the interface scope id of the Java address; other addresses are
		// built from the raw bytes.
		var ipAddress = hostAddress is Inet6Address inet6
			? new IPAddress(inet6.GetAddress(), inet6.ScopeId)
			: new IPAddress(hostAddress.GetAddress());

		Log.Default.Trace("Android: Service resolved: " + serviceInfo.ServiceName + ", address: " + ipAddress);
		if (!DeviceDiscoveryHelper.IsCompatible(ipAddress))
		{
			TrackError("DISCO: No valid IP address found: " + serviceInfo.ServiceName + ", address: " + ipAddress);
			return;
		}

		// Get list of txt keys/values
		var dict = serviceInfo.Attributes
			.Select(x => (x.Key, Value: x.Value == null ? "" : Encoding.UTF8.GetString(x.Value)))
			.ToDictionary(x => x.Key, x => x.Value);

		RaiseDeviceFound(new DeviceFoundEventArgs(DeviceDiscoveryHelper.Create(serviceInfo.ServiceName, ipAddress, dict)));
	}

	/// <summary>
	/// Logs the error, adding the message when one is given, then hands the exception to
	/// ErrorCallback when one is set.
	/// </summary>
	protected void TrackError(Exception ex, string message = null)
	{
		Log.Default.Error(!string.IsNullOrEmpty(message) ? message + " " + ex : ex.ToString());
		ErrorCallback?.Invoke(ex);
	}

	protected void TrackError(string message)
	{
		TrackError(new InvalidOperationException(message));
	}


	/// <summary>
	/// Adapts the Java listener interface to settable delegates, so Start and Stop can attach
	/// per-call completion handlers while the found and lost handlers stay fixed.
	/// </summary>
	private sealed class DiscoveryListener : Java.Lang.Object, NsdManager.IDiscoveryListener
	{
		public Action<string> DiscoveryStarted { get; set; }
		public Action<string, NsdFailure> StartDiscoveryFailed { get; set; }
		public Action<string> DiscoveryStopped { get; set; }
		public Action<string, NsdFailure> StopDiscoveryFailed { get; set; }
		public Action<NsdServiceInfo> ServiceFound { get; set; }
		public Action<NsdServiceInfo> ServiceLost { get; set; }

		public void OnDiscoveryStarted(string serviceType)
		{
			DiscoveryStarted?.Invoke(serviceType);
		}

		public void OnDiscoveryStopped(string serviceType)
		{
			DiscoveryStopped?.Invoke(serviceType);
		}

		public void OnServiceFound(NsdServiceInfo serviceInfo)
		{
			ServiceFound?.Invoke(serviceInfo);
		}

		public void OnServiceLost(NsdServiceInfo serviceInfo)
		{
			ServiceLost?.Invoke(serviceInfo);
		}

		public void OnStartDiscoveryFailed(string serviceType, [Android.Runtime.GeneratedEnum] NsdFailure errorCode)
		{
			StartDiscoveryFailed?.Invoke(serviceType, errorCode);
		}

		public void OnStopDiscoveryFailed(string serviceType, [Android.Runtime.GeneratedEnum] NsdFailure errorCode)
		{
			StopDiscoveryFailed?.Invoke(serviceType, errorCode);
		}
	}

	/// <summary>
	/// A new instance is created for each resolve and forwards the outcome to the two delegates
	/// that Resolve passes in.
	/// </summary>
	private sealed class ResolveListener : Java.Lang.Object, NsdManager.IResolveListener
	{
		private readonly Action<NsdServiceInfo, NsdFailure> onResolveFailed;
		private readonly Action<NsdServiceInfo> onServiceResolved;

		public ResolveListener(Action<NsdServiceInfo, NsdFailure> onResolveFailed, Action<NsdServiceInfo> onServiceResolved)
		{
			this.onResolveFailed = onResolveFailed;
			this.onServiceResolved = onServiceResolved;
		}

		public void OnResolveFailed(NsdServiceInfo serviceInfo, [Android.Runtime.GeneratedEnum] NsdFailure errorCode)
		{
			onResolveFailed?.Invoke(serviceInfo, errorCode);
		}

		public void OnServiceResolved(NsdServiceInfo serviceInfo)
		{
			onServiceResolved?.Invoke(serviceInfo);
		}
	}
}
