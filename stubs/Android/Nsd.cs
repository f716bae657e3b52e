// Stand-in for Android's network service discovery (Android.Net.Nsd), written from the callers. Its "network" is a
// setting: the environment variable CMCSWIFT_NSD_SERVICES holds the path of a services file, or that file's content
// itself (text starting with '{'). The file holds one JSON object per line, one line per advertised service:
//   {"name":"CMC356-AB123","type":"_velteto-engc._tcp","host":"127.0.0.1","port":2200,
//    "txt":{"type":"CMC356-NET2","serial":"AB123","version":"2.68.0007","min_client_ver":"2.40.0000","fname":"CMC","options":""}}
// Browsing reads the file again every PollInterval: a new line is a found service, a line that is gone a lost one
// (a missing file advertises nothing). A writer replaces the file whole. Nothing is sent on any network.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using Java.Net;

namespace Android.Net.Nsd
{
    public enum NsdProtocol
    {
        DnsSd = 1,
    }

    public enum NsdFailure
    {
        InternalError = 0,
    }

    public class NsdServiceInfo : Java.Lang.Object
    {
        public string? ServiceName { get; set; }

        public string? ServiceType { get; set; }

        public InetAddress? Host { get; set; }

        public int Port { get; set; }

        public IDictionary<string, byte[]?> Attributes { get; internal set; } = new Dictionary<string, byte[]?>();
    }

    public class NsdManager : Java.Lang.Object
    {
        public const string ServicesVariable = "CMCSWIFT_NSD_SERVICES";

        internal static readonly TimeSpan PollInterval = TimeSpan.FromMilliseconds(200);

        private readonly Dictionary<IDiscoveryListener, CancellationTokenSource> browses = new();

        public interface IDiscoveryListener
        {
            void OnDiscoveryStarted(string serviceType);

            void OnDiscoveryStopped(string serviceType);

            void OnServiceFound(NsdServiceInfo serviceInfo);

            void OnServiceLost(NsdServiceInfo serviceInfo);

            void OnStartDiscoveryFailed(string serviceType, [Android.Runtime.GeneratedEnum] NsdFailure errorCode);

            void OnStopDiscoveryFailed(string serviceType, [Android.Runtime.GeneratedEnum] NsdFailure errorCode);
        }

        public interface IResolveListener
        {
            void OnResolveFailed(NsdServiceInfo serviceInfo, [Android.Runtime.GeneratedEnum] NsdFailure errorCode);

            void OnServiceResolved(NsdServiceInfo serviceInfo);
        }

        /// <summary>
        /// Starts browsing for one service type; the listener hears of it on another thread, as on Android.
        /// </summary>
        public void DiscoverServices(string serviceType, NsdProtocol protocolType, IDiscoveryListener listener)
        {
            var cancellation = new CancellationTokenSource();
            lock (browses)
            {
                if (!browses.TryAdd(listener, cancellation))
                    throw new ArgumentException("listener already in use", nameof(listener));
            }

            string? setting = Environment.GetEnvironmentVariable(ServicesVariable);
            _ = Task.Run(() => Browse(setting, serviceType, listener, cancellation.Token));
        }

        public void StopServiceDiscovery(IDiscoveryListener listener)
        {
            CancellationTokenSource? cancellation;
            lock (browses)
            {
                if (!browses.Remove(listener, out cancellation))
                    throw new ArgumentException("listener not registered", nameof(listener));
            }

            cancellation.Cancel();
        }

        /// <summary>
        /// Looks the found service up again and reports its address, port and TXT record.
        /// </summary>
        public void ResolveService(NsdServiceInfo serviceInfo, IResolveListener listener)
        {
            string? setting = Environment.GetEnvironmentVariable(ServicesVariable);
            _ = Task.Run(() =>
            {
                var entry = Read(setting)?.FirstOrDefault(x => x.Name == serviceInfo.ServiceName && SameType(x.Type, serviceInfo.ServiceType));
                if (entry == null || !IPAddress.TryParse(entry.Host, out var address))
                {
                    listener.OnResolveFailed(serviceInfo, NsdFailure.InternalError);
                    return;
                }

                listener.OnServiceResolved(new NsdServiceInfo
                {
                    ServiceName = entry.Name,
                    ServiceType = entry.Type,
                    Host = InetAddress.From(address),
                    Port = entry.Port,
                    Attributes = (entry.Txt ?? new()).ToDictionary(x => x.Key, x => x.Value == null ? null : Encoding.UTF8.GetBytes(x.Value)),
                });
            });
        }

        private static async Task Browse(string? setting, string serviceType, IDiscoveryListener listener, CancellationToken token)
        {
            listener.OnDiscoveryStarted(serviceType);
            var known = new Dictionary<string, NsdServiceInfo>();
            while (!token.IsCancellationRequested)
            {
                // A file that cannot be read or parsed this time (e.g. while being written) changes nothing.
                if (Read(setting) is { } entries)
                {
                    var names = entries.Where(x => SameType(x.Type, serviceType)).Select(x => x.Name).ToHashSet();
                    foreach (var name in names.Where(x => !known.ContainsKey(x)))
                    {
                        known[name] = new NsdServiceInfo { ServiceName = name, ServiceType = serviceType };
                        listener.OnServiceFound(known[name]);
                    }

                    foreach (var name in known.Keys.Where(x => !names.Contains(x)).ToList())
                    {
                        listener.OnServiceLost(known[name]);
                        known.Remove(name);
                    }
                }

                await Task.Delay(PollInterval, token).ContinueWith(_ => { }, TaskScheduler.Default).ConfigureAwait(false);
            }

            listener.OnDiscoveryStopped(serviceType);
        }

        private static bool SameType(string? a, string? b) => string.Equals(a?.TrimEnd('.'), b?.TrimEnd('.'), StringComparison.OrdinalIgnoreCase);

        private static List<Entry>? Read(string? setting)
            => Setting.ReadLines<Entry>(setting);

        private sealed record Entry(string Name, string Type, string Host, int Port, Dictionary<string, string?>? Txt);
    }
}
