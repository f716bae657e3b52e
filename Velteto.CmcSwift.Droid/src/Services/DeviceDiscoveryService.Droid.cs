/*
 * Finds network services through Android's NSD and turns them into DeviceFound and DeviceLost
 * events. Start holds a Wi-Fi multicast lock and begins DNS-SD discovery, then awaits the shared
 * listener's started or failed callback through a TaskCompletionSource; Stop does the same for
 * stopping and releases the lock. Services are resolved one at a time: ServiceFound either starts
 * a resolve or queues the service, and every resolve outcome, success or failure, starts the next
 * queued one. A resolved host becomes an IPAddress, with a scope taken from a matching route's
 * interface for IPv6, and only a compatible address yields a device built from the service name,
 * address and TXT attributes.
 */
using Android.Content;
using Android.Net;
using Android.Net.Nsd;
using Android.Net.Wifi;
using Android.Runtime;
using Java.Net;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Presentation.Services;
using Velteto.NTsil.Core;
using Velteto.NTsil.OMBlue;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Droid.Services
{
	public class DeviceDiscoveryService : IDeviceDiscoveryService
	{
		private readonly NsdManager nsdManager;
		private readonly DiscoveryListener discoveryListener;
		private readonly ConnectivityManager connectivityManager;
		/// <summary>
		/// Created on first use, so the WifiManager is fetched only when Start first runs. Start
		/// acquires this lock, and Stop or a failed Start releases the same one.
		/// </summary>
		private readonly Lazy<WifiManager.MulticastLock> multicastLock;
		/// <summary>
		/// Set before any await, so a second Start or Stop during the first returns at once.
		/// </summary>
		private volatile bool isSearching = false;
		/// <summary>
		/// NSD handles one resolve at a time, so services found while a resolve runs wait here.
		/// </summary>
		private readonly Queue<NsdServiceInfo> pendingResolves = new Queue<NsdServiceInfo>();
		/// <summary>
		/// Read and written only under the lock on pendingResolves; it is true from the first
		/// resolve until the queue is found empty.
		/// </summary>
		private bool isResolving;

		public DeviceDiscoveryService()
		{
			this.nsdManager = (NsdManager)MainActivity.Current.GetSystemService(Context.NsdService);
			this.connectivityManager = (ConnectivityManager)MainActivity.Current.GetSystemService(Context.ConnectivityService);

			// One listener serves every discovery; Start and Stop attach their one-shot callbacks
			// to it for the length of the call.
			this.discoveryListener = new DiscoveryListener
			{
				ServiceFound = this.ServiceFound,
				ServiceLost = this.ServiceLost
			};

			this.multicastLock = new Lazy<WifiManager.MulticastLock>(() =>
			{
				var wifi = (WifiManager)MainActivity.Current.GetSystemService(Context.WifiService);
				return wifi.CreateMulticastLock(nameof(DeviceDiscoveryService));
			});
		}

		public event EventHandler<DeviceFoundEventArgs>? DeviceFound;
		public event EventHandler<DeviceLostEventArgs>? DeviceLost;

		public async Task Start(string serviceType)
		{
			if (this.isSearching)
			{
				return;
			}

			this.isSearching = true;
			this.multicastLock.Value.Acquire();
			var tcs = new TaskCompletionSource<object?>();

			try
			{
				// The TrySet calls tolerate a callback that arrives more than once.
				this.discoveryListener.DiscoveryStarted = _ => tcs.TrySetResult(null);
				this.discoveryListener.StartDiscoveryFailed = (_, errorCode) => tcs.TrySetException(new InvalidOperationException($"{nameof(this.nsdManager.DiscoverServices)}: {errorCode}"));
				this.nsdManager.DiscoverServices(serviceType, NsdProtocol.DnsSd, this.discoveryListener);
				await tcs.Task.ConfigureAwait(false);
			}
			catch (Exception)
			{
				// Undoes the flag and the lock, so Start can be called again.
				this.isSearching = false;
				this.multicastLock.Value.Release();
				throw;
			}
			finally
			{
				// Cleared whether discovery started or failed, so later callbacks on the shared
				// listener find no handler.
				this.discoveryListener.DiscoveryStarted = null;
				this.discoveryListener.StartDiscoveryFailed = null;
			}
		}

		public async Task Stop()
		{
			if (!this.isSearching)
			{
				return;
			}

			this.isSearching = false;
			var tcs = new TaskCompletionSource<object?>();

			try
			{
				this.discoveryListener.DiscoveryStopped = _ => tcs.TrySetResult(null);
				this.discoveryListener.StopDiscoveryFailed = (_, errorCode) => tcs.TrySetException(new InvalidOperationException($"{nameof(this.nsdManager.StopServiceDiscovery)}: {errorCode}"));
				this.nsdManager.StopServiceDiscovery(this.discoveryListener);
				await tcs.Task.ConfigureAwait(false);
			}
			finally
			{
				this.discoveryListener.DiscoveryStopped = null;
				this.discoveryListener.StopDiscoveryFailed = null;
				// Released even when stopping fails.
				this.multicastLock.Value.Release();
			}
		}

		private void ServiceFound(NsdServiceInfo? serviceInfo)
		{
			if (serviceInfo == null)
			{
				return;
			}

			Log.Default.Trace($"DISCO: Resolve service: {serviceInfo.ServiceName}");
			// Checking and setting isResolving under the same lock as ResolveNext lets exactly one
			// resolve run. For example, if services A, B and C are found in quick succession, A is
			// resolved while B and C wait, each completion starts the next, and after C the flag
			// is cleared.
			lock (this.pendingResolves)
			{
				if (this.isResolving)
				{
					this.pendingResolves.Enqueue(serviceInfo);
					return;
				}

				this.isResolving = true;
			}

			// Started outside the lock; the listener callbacks carry the queue on.
			this.Resolve(serviceInfo);
		}

		private void Resolve(NsdServiceInfo serviceInfo)
		{
			this.nsdManager.ResolveService(serviceInfo, new ResolveListener(
				(info, errorCode) =>
				{
					// A failure also moves on to the next queued service.
					ServiceResolveFailed(info, errorCode);
					this.ResolveNext();
				},
				info =>
				{
					try
					{
						this.ServiceResolved(info);
					}
					finally
					{
						// In finally, so an exception from ServiceResolved still lets the queue
						// continue.
						this.ResolveNext();
					}
				}));
		}

		private void ResolveNext()
		{
			NsdServiceInfo next;
			lock (this.pendingResolves)
			{
				if (this.pendingResolves.Count == 0)
				{
					// Cleared under the lock, so a service found at the same moment is either
					// queued before this check or starts its own resolve after it.
					this.isResolving = false;
					return;
				}

				next = this.pendingResolves.Dequeue();
			}

			this.Resolve(next);
		}

		private void ServiceLost(NsdServiceInfo? serviceInfo)
		{
			if (serviceInfo == null)
			{
				return;
			}

			this.DeviceLost?.Invoke(this, new DeviceLostEventArgs(serviceInfo.ServiceName!));
		}

		private static void ServiceResolveFailed(NsdServiceInfo? serviceInfo, [GeneratedEnum] NsdFailure errorCode)
		{
			Log.Default.Warn($"DISCO: {nameof(ServiceResolveFailed)}: {serviceInfo?.ServiceName}; Error: {errorCode}");
		}

		private void ServiceResolved(NsdServiceInfo? serviceInfo)
		{
			// Without a host, nothing is raised.
			if (serviceInfo?.Host == null)
			{
				return;
			}

			var inetAddress = serviceInfo.Host;
			IPAddress? address = null;
			// For IPv6 the address gets a scope: the interface of a matching non-default route is
			// appended, so fe80::1 on wlan0 becomes fe80::1%wlan0, and the parsed address supplies
			// the ScopeId.
			if (inetAddress is Inet6Address ipv6)
			{
				var networkInterface = GetNetworkInterface(serviceInfo.Host);
				if (!string.IsNullOrEmpty(networkInterface))
				{
					var inet6Address = (Inet6Address)InetAddress.GetByName(inetAddress.HostAddress + "%" + networkInterface);
					address = new IPAddress(inet6Address.GetAddress(), (long)inet6Address.ScopeId);
				}
			}

			// IPv4 addresses, and IPv6 ones without a matching interface, are taken as plain bytes
			// with no scope.
			if (address == null)
			{
				address = new IPAddress(inetAddress.GetAddress());
			}

			Log.Default.Trace($"DISCO: Service resolved: {serviceInfo.ServiceName}, address: {address}");

			// An incompatible address is logged and reported as a telemetry event, and DeviceFound
			// is not raised.
			if (!DeviceDiscoveryHelper.IsCompatible(address))
			{
				Log.Default.Warn($"DISCO: No valid IP address found: {serviceInfo.ServiceName}, address: {address}");

				var eventName = "ServiceAddressResolved:NoValidIP";
				var eventProperties = new Dictionary<string, string>
				{
					{ "Address", address.ToString() }
				};
				Telemetry.TrackEvent(eventName, eventProperties);
			}
			else
			{
				var device = DeviceDiscoveryHelper.Create(
					serviceInfo.ServiceName!,
					address,
					serviceInfo.Attributes.Select(x => (x.Key, x.Value == null ? "" : Encoding.UTF8.GetString(x.Value))).ToDictionary(x => x.Item1, x => x.Item2));

				this.DeviceFound?.Invoke(this, new DeviceFoundEventArgs(device));
			}
		}
		private string? GetNetworkInterface(InetAddress address)
		{
			// Returns the interface of the first non-default route, on any network, that matches
			// the address, or null when none does.
			foreach (var network in connectivityManager.GetAllNetworks())
			{
				var linkProperties = connectivityManager.GetLinkProperties(network);
				foreach (var route in linkProperties.Routes)
				{
					if (route.Matches(address) && !route.IsDefaultRoute)
					{
						return route.Interface;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Forwards each Java discovery callback to a settable delegate; a callback with no
		/// delegate assigned is dropped.
		/// </summary>
		private sealed class DiscoveryListener : Java.Lang.Object, NsdManager.IDiscoveryListener
		{
			public Action<string?>? DiscoveryStarted { get; set; }
			public Action<string?, NsdFailure>? StartDiscoveryFailed { get; set; }

			public Action<string?>? DiscoveryStopped { get; set; }
			public Action<string?, NsdFailure>? StopDiscoveryFailed { get; set; }

			public Action<NsdServiceInfo?>? ServiceFound { get; set; }
			public Action<NsdServiceInfo?>? ServiceLost { get; set; }

			public void OnDiscoveryStarted(string? serviceType) => this.DiscoveryStarted?.Invoke(serviceType);
			public void OnDiscoveryStopped(string? serviceType) => this.DiscoveryStopped?.Invoke(serviceType);
			public void OnServiceFound(NsdServiceInfo? serviceInfo) => this.ServiceFound?.Invoke(serviceInfo);
			public void OnServiceLost(NsdServiceInfo? serviceInfo) => this.ServiceLost?.Invoke(serviceInfo);
			public void OnStartDiscoveryFailed(string? serviceType, [GeneratedEnum] NsdFailure errorCode) => this.StartDiscoveryFailed?.Invoke(serviceType, errorCode);
			public void OnStopDiscoveryFailed(string? serviceType, [GeneratedEnum] NsdFailure errorCode) => this.StopDiscoveryFailed?.Invoke(serviceType, errorCode);
		}

		/// <summary>
		/// A new instance is made for each resolve, so each one carries its own completion
		/// handlers.
		/// </summary>
		private sealed class ResolveListener : Java.Lang.Object, NsdManager.IResolveListener
		{
			private readonly Action<NsdServiceInfo?, NsdFailure> onResolveFailed;
			private readonly Action<NsdServiceInfo?> onServiceResolved;

			public ResolveListener(Action<NsdServiceInfo?, NsdFailure> onResolveFailed, Action<NsdServiceInfo?> onServiceResolved)
			{
				this.onResolveFailed = onResolveFailed;
				this.onServiceResolved = onServiceResolved;
			}

			public void OnResolveFailed(NsdServiceInfo? serviceInfo, [GeneratedEnum] NsdFailure errorCode) => this.onResolveFailed?.Invoke(serviceInfo, errorCode);
			public void OnServiceResolved(NsdServiceInfo? serviceInfo) => this.onServiceResolved?.Invoke(serviceInfo);
		}
	}
}
