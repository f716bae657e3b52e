// Stand-in for the Android platform types (application context, system services, multicast lock) that built code
// calls; written from the callers.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Android
{
    /// <summary>
    /// Reads the stand-ins' settings: a variable holding a file's path, or the file's content itself (text starting
    /// with '{'), one JSON object per line.
    /// </summary>
    internal static class Setting
    {
        private static readonly JsonSerializerOptions jsonOptions = new() { PropertyNameCaseInsensitive = true };

        /// <summary>
        /// The entries now; null while the setting cannot be read (e.g. a file being written).
        /// </summary>
        public static List<T>? ReadLines<T>(string? setting)
        {
            try
            {
                string text = string.IsNullOrWhiteSpace(setting) ? ""
                    : setting.TrimStart().StartsWith('{') ? setting
                    : File.Exists(setting) ? File.ReadAllText(setting) : "";
                return text.Split('\n').Where(x => !string.IsNullOrWhiteSpace(x))
                    .Select(x => JsonSerializer.Deserialize<T>(x, jsonOptions)!).ToList();
            }
            catch (Exception ex) when (ex is IOException or JsonException)
            {
                return null;
            }
        }
    }
}

namespace Android.Runtime
{
    /// <summary>
    /// Marks a parameter whose Java int constants are bound as a .NET enum.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.App
{
    public class Application
    {
        /// <summary>
        /// The application's context, which hands out the system services.
        /// </summary>
        public static Android.Content.Context Context { get; } = new();
    }
}

namespace Android.Content
{
    public class Context : Java.Lang.Object
    {
        public const string ConnectivityService = "connectivity";
        public const string NsdService = "servicediscovery";
        public const string WifiService = "wifi";

        private readonly Dictionary<string, Java.Lang.Object> services = new()
        {
            [ConnectivityService] = new Android.Net.ConnectivityManager(),
            [NsdService] = new Android.Net.Nsd.NsdManager(),
            [WifiService] = new Android.Net.Wifi.WifiManager(),
        };

        /// <summary>
        /// Returns the service of that name, or null for a name that names none.
        /// </summary>
        public Java.Lang.Object? GetSystemService(string name) => services.GetValueOrDefault(name);
    }
}

namespace Android.Net
{
    public class ConnectivityManager : Java.Lang.Object
    {
    }
}

namespace Android.Net.Wifi
{
    public class WifiManager : Java.Lang.Object
    {
        public MulticastLock CreateMulticastLock(string tag) => new(tag);

        /// <summary>
        /// Lets multicast packets through while held. Here there is no radio to open: the lock only counts, as
        /// Android's reference-counted lock does, and refuses a release that was never acquired.
        /// </summary>
        public sealed class MulticastLock : Java.Lang.Object
        {
            private readonly string tag;
            private int count;

            internal MulticastLock(string tag)
            {
                this.tag = tag;
            }

            public void Acquire() => Interlocked.Increment(ref count);

            public void Release()
            {
                if (Interlocked.Decrement(ref count) < 0)
                {
                    Interlocked.Increment(ref count);
                    throw new InvalidOperationException("MulticastLock under-locked " + tag);
                }
            }
        }
    }
}
