using Velteto.TestSetControl;
using Velteto.TestSetControl.BusinessInfrastructure;
using Velteto.TestSetControl.BusinessInfrastructure.Internal;
using Velteto.TestSetControl.Core;
using System;
using System.ComponentModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Exposes properties and methods of a test set.
    /// </summary>
    public interface ITestSet : INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the model name.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Gets the test set type.
        /// </summary>
        TestSetType TestSetType { get; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Gets the name of the network interface that reported the test set.
        /// </summary>
        string NicName { get; }

        /// <summary>
        /// Gets the MAC address of the test set. Returns null if the MAC address is not known.
        /// </summary>
        string MacAddress { get; }

        /// <summary>
        /// Gets a string that is used to describe specific properties of the test set. Returns null if no device options are associated with the test set.
        /// This information is especially helpful to differentiate between different variants of a test set. The format of the string is test set specific and
        /// might change between firmware versions.
        /// </summary>
        string DeviceOptions { get; }

        /// <summary>
        /// Gets the user friendly name of this test set.
        /// </summary>
        string FriendlyName { get; }

        /// <summary>
        /// Gets the connection type.
        /// </summary>
        ConnectionType ConnectionType { get; }

        /// <summary>
        /// Gets the IP address of this test set.
        /// </summary>
        IPAddress IPAddress { get; }

        /// <summary>
        /// Gets the network configuration in which the test set is currently participating.
        /// The value is null if the configuration is unknown eg because the device was just added and the network parameters were not yet queried. 
        /// </summary>
        IPConfiguration IPConfiguration { get; }

        /// <summary>
        /// Returns the firmware version.
        /// </summary>
        string FirmwareVersion { get; }

        /// <summary>
        /// Returns the minimum required firmware version.
        /// </summary>
        string MinFirmwareVersion { get; }

        /// <summary>
        /// Returns the minimum required client version.
        /// </summary>
        string MinClientVersion { get; }

        /// <summary>
        /// Indicates which NetBoard version is present.
        /// </summary>
        NetBoardVersion NetBoardVersion { get; }

        /// <summary>
        /// Returns true if the connection to the device is established.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Indicates whether the test set can be reached even if it it not associated etc. 
        /// </summary>
        bool IsReachable { get; }

        /// <summary>
        /// Indicates whether the command log shall be activated.
        /// </summary>
        bool IsTestSetLoggingEnabled { get; set; }

        /// <summary>
        /// Indicates whether the test set is connected via 3G/4G mobile phone network.
        /// </summary>
        bool IsMobileConnection { get; set; }

        /// <summary>
        /// Marks the test set as selected if begin of test notification is enabled in the settings.
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Returns true if test set is in transition to online state.
        /// </summary>
        bool IsGoingOnline { get; }

        /// <summary>
        /// Returns true if test set is in online state.
        /// </summary>
        bool IsOnline { get; }

        /// <summary>
        /// Returns true if test set is locked by this client. Returns null if lock status is unknown.
        /// </summary>
        bool? IsAssociatedToThisClient { get; }

        /// <summary>
        /// Returns true if the firmware version is at least the versions defined by the property MinFirmwareVersion.
        /// </summary>
        bool IsFirmwareCompatible { get; }

        /// <summary>
        /// Indicates the hardware configuration of the test set.
        /// </summary>
        TestSetOptions? TestSetOptions { get; }

        /// <summary>
        /// The test set is not grounded.
        /// </summary>
        bool GroundWireBreakOccurred { get; }

        /// <summary>
        /// The test set detected communication with an tainted amplifier.
        /// </summary>
        bool IsTainted { get; }

        /// <summary>
        /// Indicates whether battery for powering the realtime clock is empty or missing. 
        /// </summary>
        bool IsRtcBatteryEmpty { get; }

        /// <summary>
        /// Indicates whether the fan check failed.
        /// </summary>
        bool FanCheckFailed { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IAuxDC AuxDC { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IBinaryInputs BinaryInputs { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IAnalogOutputs AnalogOutputs { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ITravelingWave TravelingWave { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IEdsi Edsi { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ICable Cable { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IBinaryOutputs BinaryOutputs { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IEventBuffer EventBuffer { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ISafety Safety { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ISequence Sequence { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ISynchronize Synchronize { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IReadOnlySynchronize ReadOnlySynchronize { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IGoose Goose { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IGooseMonitoring GooseMonitoring { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ICircuitBreakerSimulation CircuitBreakerSimulation { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IGooseSniffing GooseSniffing { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ISampledValuesSniffing SampledValuesSniffing { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IPtpSniffing PtpSniffing { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        ICurrentTransformerTest CTTest { get; }

        /// <summary>
        /// Access to the functionalities of the test set.
        /// </summary>
        IResourceIdentifier ResourceIdentifier { get; }

        /// <summary>
        /// Tries to connect to this test set. The test set must be associated if logging is started.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <exception cref="NTsilException">If the network connection is broken (eg the device was unplugged).</exception>
        /// <exception cref="CmcException">Any CMC specific error.</exception>
        Task ConnectAsync(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Disconnects from this test set.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Sets the new ip address.
        /// </summary>
        /// <param name="newConfig">The new IP configuration.</param>
        /// <exception cref="CmcException">Any CMC specific error.</exception>
        Task SetIPConfigAsync(IPConfiguration newConfig);

        /// <summary>
        /// Sets the new friendly name.
        /// </summary>
        /// <param name="name">Friendly name. Set to an empty string to remove friendly name.</param>
        /// <exception cref="CmcException">Any CMC specific error.</exception>
        Task SetFriendlyNameAsync(string name);

        /// <summary>
        /// Force device to display its identity on the device webserver.
        /// </summary>
        /// <exception cref="CmcException">Any CMC specific error.</exception>
        Task IdentifyAsync();

        /// <summary>
        /// Associates this client to test set.
        /// Only one client can be associated or do a direct association at a time.
        /// </summary>
        /// <exception cref="CmcException">Any CMC specific error, especially if association fails.</exception>
        /// <exception cref="OperationCanceledException">If the association was incomplete in the time given by the <paramref name="cancellationToken"/>.</exception>
        Task AssociateAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Associates this client to the test set without effective locking.
        /// This call is for advanced use. It is necessary that the test set is already associated to an other client.
        /// This command is also termed as quick lock. The device must not be associated to another client.
        /// </summary>
        /// <param name="append">If true then the direct association adds this client to the already direct associated clients.
        /// If false, all other direct associated clients are discarded at the device.
        /// </param>
        /// <exception cref="CmcException">Any CMC specific error, especially if association fails.</exception>
        Task DirectAssociateAsync(bool append = true);

        /// <summary>
        /// Releases the existing association with the test set.
        /// </summary>
        /// <exception cref="CmcException">Any CMC specific error, especially if disassociation fails.</exception>
        Task DisassociateAsync();

        /// <summary>
        /// Notifies when connection is established. If the test set is connected.
        /// </summary>
        event EventHandler Connected;

        /// <summary>
        /// Notifies when connection is closed.
        /// </summary>
        event EventHandler Disconnected;

        /// <summary>
        /// Notifies when going online is finished.
        /// </summary>
        event EventHandler Online;

        /// <summary>
        /// Notifies if the client did not beeing online.
        /// </summary>
        event EventHandler<ErrorOccurredEventArgs> OnlineFailed;

        /// <summary>
        /// Notifies when going offline is finished.
        /// </summary>
        event EventHandler Offline;

        /// <summary>
        /// Notifies when an error occurred.
        /// </summary>
        event EventHandler<ErrorOccurredEventArgs> ErrorOccurred;
    }
}
