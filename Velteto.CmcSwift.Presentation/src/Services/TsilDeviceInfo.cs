/*
 * Adapts a DeviceInfoDto into an observable IDeviceInfo model. The serial number, model and NIC
 * name are copied once in the constructor. Version, name and IP data are refreshed each time the
 * DeviceInfo setter receives a different DTO. Property changes flow through the Model base's
 * SetProperty into OnPropertyChanged, which turns them into the interface's per-property events.
 * Association, USB and IP reconfiguration are not supported, and availability is the only state
 * settable from outside.
 */
using Velteto.Quantities;
using Velteto.TestSetControl.Interfaces.ITsil;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Presentation.Services
{
    public class TsilDeviceInfo : Model, IDeviceInfo
    {
        /// <summary>
        /// Serializes concurrent DeviceInfo assignments so that the DTO and its derived properties
        /// are always updated together.
        /// </summary>
        private readonly object deviceInfoLock = new object();
        private DeviceInfoDto deviceInfo;
        private string minClientVersion;
        private string softwareVersion;
        private IpConfig ipConfig;
        private string name;
        private bool isAvailable;
        /// <summary>
        /// No hardware address is taken from the DTO, so this always reports the fixed placeholder.
        /// </summary>
        public string HardwareAddress { get; } = "Unknown";

        public TsilDeviceInfo(DeviceInfoDto deviceInfo)
        {
            // DeviceInfo is assigned first: the backing field is still null here, so SetProperty
            // always succeeds and fills MinClientVersion, SoftwareVersion, Name and IpConfig
            // before the copied fields below.
            this.DeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));

            Capabilities = new ReadOnlyDictionary<string, string>(new Dictionary<string, string>());
            Model = deviceInfo.Model;
            SerialNumber = deviceInfo.SerialNumber;
            NicName = deviceInfo.NicName;
        }

        public DeviceInfoDto DeviceInfo
        {
            get => this.deviceInfo;
            set
            {
                // Ensures the version carries the "L." prefix: "1.4.2" becomes "L.1.4.2", while
                // "L.1.4.2" is returned unchanged. The ordinal comparison means a lowercase "l."
                // still gets the prefix added.
                string NormalizeSoftwareVersion(string version)
                {
                    if (!version.StartsWith("L.", StringComparison.Ordinal))
                        return $"L.{version}";
                    return version;
                }

                lock (deviceInfoLock)
                {
                    // SetProperty returns false when the new DTO equals the current one, which
                    // skips re-deriving properties and raising duplicate change events.
                    if (!SetProperty(ref this.deviceInfo, value))
                        return;

                    MinClientVersion = deviceInfo.MinClientVersion;
                    SoftwareVersion = NormalizeSoftwareVersion(deviceInfo.SoftwareVersion);
                    Name = deviceInfo.Name;
                    // A fresh IpConfig is created on every DTO change, so IpConfigChanged fires
                    // even when the address is the same; a null IPAddress yields a null Address.
                    IpConfig = new IpConfig() { Address = DeviceInfo.IPAddress?.ToString() };
                }
            }
        }

        public bool IsValid
        {
            get
            {
                // A device is valid only when all four strings are non-empty and Name is non-null;
                // an empty Name is still accepted.
                bool emptyContent = new[] { Model, SerialNumber, MinClientVersion, SoftwareVersion }
                    .Any(string.IsNullOrEmpty);

                return !emptyContent && Name != null;
            }
        }

        public string Model { get; }

        public string SerialNumber { get; }

        public string NicName { get; }

        public bool IsUsbDevice => false;

        public string MinClientVersion
        {
            get => minClientVersion;
            private set => SetProperty(ref minClientVersion, value);
        }
        public string SoftwareVersion
        {
            get => softwareVersion;
            private set => SetProperty(ref softwareVersion, value);
        }

        public string Name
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
        /// Reachability mirrors availability; its change notification is raised in
        /// OnPropertyChanged whenever IsAvailable changes.
        /// </summary>
        public bool IsReachable => IsAvailable;

        public bool IsAssociated => false;

        public IReadOnlyDictionary<string, string> Capabilities { get; }

        public event EventHandler IsAvailableChanged;

        public event EventHandler IsReachableChanged;

        public event EventHandler IsAssociatedChanged;

        public event EventHandler NameChanged;

        public event EventHandler IpConfigChanged;

        /// <summary>
        /// Reconfiguring the IP is not supported for this device type, so callers always get this
        /// exception synchronously.
        /// </summary>
        public Task SetIPConfig(IpConfig newConfig)
        {
            throw new NotSupportedException();
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // An IsAvailable change also raises a PropertyChanged for IsReachable, which re-enters
            // this method and fires IsReachableChanged through the next branch.
            if (e.PropertyName == nameof(IsAvailable))
            {
                IsAvailableChanged?.Invoke(this, EventArgs.Empty);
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
        /// Raises IsAssociatedChanged for subclasses, since IsAssociated itself is constant here
        /// and never triggers it.
        /// </summary>
        protected virtual void OnIsAssociatedChanged(EventArgs e)
        {
            IsAssociatedChanged?.Invoke(this, e);
        }
    }
}
