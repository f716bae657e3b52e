/*
 * Adapts a DeviceInfoDto to an observable IDeviceInfo: assigning DeviceInfo copies the versions,
 * name, address and options into properties that notify through Model's SetProperty. Model, serial
 * number and NIC name are fixed at construction, and IsAvailable is set from outside.
 * OnPropertyChanged turns property notifications into the matching per-property events, and an
 * IsAvailable change also reports IsReachable, which mirrors it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Waf.Foundation;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.NTsil.DnsSDAdapter;

internal sealed class TsilDeviceInfo : Model, IDeviceInfo
{
    private readonly object deviceInfoLock = new();

    private DeviceInfoDto deviceInfo;

    private string? minClientVersion;

    private string? softwareVersion;

    private IpConfig ipConfig;

    private string? name;

    private bool isAvailable;

    private IReadOnlyDictionary<string, string?>? capabilities;

    public TsilDeviceInfo(DeviceInfoDto deviceInfo)
    {
        // Seeded straight into the field so that the Capabilities setter, reached next through
        // DeviceInfo, compares against a non-null dictionary.
        capabilities = CreateCapabilities(deviceInfo);
        // Assigned through the property so that its setter fills the versions, name, address and
        // capabilities from the DTO.
        DeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
        Model = deviceInfo.Model;
        SerialNumber = deviceInfo.SerialNumber;
        NicName = deviceInfo.NicName;
    }

    public DeviceInfoDto DeviceInfo
    {
        get => deviceInfo;
        set
        {
            // Keeps the field swap and its derived updates together when DeviceInfo is assigned
            // from several threads.
            lock (deviceInfoLock)
            {
                // Derived values refresh only when SetProperty reports a change, and a record with
                // equal values counts as unchanged.
                if (SetProperty(ref deviceInfo, value))
                {
                    MinClientVersion = deviceInfo.MinClientVersion;
                    // Adds the "L." prefix unless it is already present, using an ordinal,
                    // case-sensitive check: "5.2" becomes "L.5.2", while "L.5.2" stays as it is.
                    SoftwareVersion = NormalizeSoftwareVersion(deviceInfo.SoftwareVersion);
                    Name = deviceInfo.Name;
                    // A null IPAddress gives a null Address.
                    IpConfig = new IpConfig
                    {
                        Address = deviceInfo.IPAddress?.ToString()
                    };
                    Capabilities = CreateCapabilities(deviceInfo);
                }
            }

            static string NormalizeSoftwareVersion(string version)
            {
                if (!version.StartsWith("L.", StringComparison.Ordinal))
                {
                    return "L." + version;
                }

                return version;
            }
        }
    }

    /// <summary>
    /// True only when all four strings are non-empty and Name is non-null, so an empty Name still
    /// passes.
    /// </summary>
    public bool IsValid => !new[]
    {
        Model, SerialNumber, MinClientVersion, SoftwareVersion
    }.Any(string.IsNullOrEmpty) && Name != null;

    public string Model { get; }

    public string SerialNumber { get; }

    public string NicName { get; }

    public string HardwareAddress => "Unknown";

    public bool IsUsbDevice => false;

    public string? MinClientVersion
    {
        get => minClientVersion;
        private set => SetProperty(ref minClientVersion, value);
    }

    public string? SoftwareVersion
    {
        get => softwareVersion;
        private set => SetProperty(ref softwareVersion, value);
    }

    public string? Name
    {
        get => name;
        private set => SetProperty(ref name, value);
    }

    public IpConfig IpConfig
    {
        get => ipConfig;
        private set => SetProperty(ref ipConfig, value);
    }

    public bool IsAvailable
    {
        get => isAvailable;
        set => SetProperty(ref isAvailable, value);
    }

    /// <summary>
    /// Mirrors IsAvailable; its change notification comes from OnPropertyChanged, not from a
    /// setter.
    /// </summary>
    public bool IsReachable => IsAvailable;

    public bool IsAssociated => false;

    public IReadOnlyDictionary<string, string?> Capabilities
    {
        get => capabilities!;
        private set
        {
            // Compares keys and values, so a new dictionary with the same contents returns early
            // and raises no notification; a null value is rejected.
            if (capabilities.DictionaryEqual(value ?? throw new ArgumentNullException(nameof(value))))
            {
                return;
            }

            SetProperty(ref capabilities, value);
        }
    }

    public event EventHandler? IsAvailableChanged;

    public event EventHandler? IsReachableChanged;

    public event EventHandler? IsAssociatedChanged;

    public event EventHandler? NameChanged;

    public event EventHandler? IpConfigChanged;

    /// <summary>
    /// Always throws, so IpConfig changes only through DeviceInfo.
    /// </summary>
    public Task SetIPConfig(IpConfig newConfig) => throw new NotSupportedException();

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        if (e.PropertyName == nameof(IsAvailable))
        {
            IsAvailableChanged?.Invoke(this, EventArgs.Empty);
            // Re-enters this override with IsReachable, so a single IsAvailable change raises both
            // IsAvailableChanged and IsReachableChanged.
            RaisePropertyChanged(nameof(IsReachable));
        }
        else if (e.PropertyName == nameof(IsReachable))
        {
            IsReachableChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (e.PropertyName == nameof(Name))
        {
            NameChanged?.Invoke(this, EventArgs.Empty);
        }
        else if (e.PropertyName == nameof(IpConfig))
        {
            IpConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// Yields an empty dictionary, or one entry under "OPTSTR" that holds DeviceOptions when that
    /// value is non-null.
    /// </summary>
    private static IReadOnlyDictionary<string, string?> CreateCapabilities(DeviceInfoDto deviceInfo)
    {
        Dictionary<string, string?> dictionary = new();
        if (deviceInfo.DeviceOptions != null)
        {
            dictionary.Add("OPTSTR", deviceInfo.DeviceOptions);
        }

        return dictionary;
    }
}
