using System;
using Velteto.NTsil.Core;
using Velteto.TestSetControl.Interfaces.ITsil;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Every setter goes through SetProperty on Freezable, so the values can be locked once frozen.
    /// </summary>
    public class TestSetControlOptions : Freezable
    {
        /// <summary>
        /// All timeouts and delays here are in milliseconds; e.g. 3000 is three seconds.
        /// </summary>
        private int watchdogEngineTimeout = 3000;
        private int watchdogDspTimeout = 2000;
        private int statusPollingDelay = 1000;
        private bool discoverEthernet = true;
        private bool discoverUsb = true;
        private int sendReceiveTimeout = 10000;
        private int uploadTimeout = 10000;
        /// <summary>
        /// Mobile defaults are far longer than the others: 10000 versus 3000 for the engine, and
        /// 100000 versus 10000 for upload.
        /// </summary>
        private int mobileWatchdogEngineTimeout = 10000;
        private int mobileUploadTimeout = 100000;
        /// <summary>
        /// 1500 ms lets a blocking read come back often enough to check for a stop request.
        /// </summary>
        private int acquisitionStreamReadTimeout = 1500;

        /// <summary>
        /// Default timeout, in ms, when operating the <see cref="TestSetControl.BusinessInfrastructure.ITestSet"/>.
        /// </summary>
        public int WatchdogEngineTimeout
        {
            get => watchdogEngineTimeout;
            set => this.SetProperty(ref watchdogEngineTimeout, value);
        }

        /// <summary>
        /// Default timeout, in ms, when operating the sub systems in the <see cref="TestSetControl.BusinessInfrastructure.ITestSet"/>,
        /// </summary>
        public int WatchdogDspTimeout
        {
            get => watchdogDspTimeout;
            set => this.SetProperty(ref watchdogDspTimeout, value);
        }

        /// <summary>
        /// The System can be configured to poll the status from the test set at a specific interval
        /// </summary>
        /// <remarks>The timing values are listed in ms.</remarks>
        public int StatusPollingDelay
        {
            get => statusPollingDelay;
            set => this.SetProperty(ref statusPollingDelay, value);
        }

        /// <summary>
        /// Discover ethernet ports.
        /// </summary>
        /// <remarks>Temporary to handle temperature issues on WinCE devices.</remarks>
        public bool DiscoverEthernet
        {
            get => discoverEthernet;
            set => this.SetProperty(ref discoverEthernet, value);
        }

        /// <summary>
        /// Discover usb ports.
        /// </summary>
        /// <remarks>Temporary to handle temperature issues on WinCE devices.</remarks>
        public bool DiscoverUsb
        {
            get => discoverUsb;
            set => this.SetProperty(ref discoverUsb, value);
        }

        /// <summary>
        /// Default of 10000 ms for one send and receive exchange with the test set.
        /// </summary>
        public int SendReceiveTimeout
        {
            get => sendReceiveTimeout;
            set => this.SetProperty(ref sendReceiveTimeout, value);
        }

        /// <summary>
        /// Default of 10000 ms for uploading to the test set.
        /// </summary>
        public int UploadTimeout
        {
            get => uploadTimeout;
            set => this.SetProperty(ref uploadTimeout, value);
        }

        /// <summary>
        /// Used in place of WatchdogEngineTimeout for mobile devices; default 10000 ms.
        /// </summary>
        public int MobileWatchdogEngineTimeout
        {
            get => mobileWatchdogEngineTimeout;
            set => this.SetProperty(ref mobileWatchdogEngineTimeout, value);
        }

        /// <summary>
        /// Used in place of UploadTimeout for mobile devices; default 100000 ms.
        /// </summary>
        public int MobileUploadTimeout
        {
            get => mobileUploadTimeout;
            set => this.SetProperty(ref mobileUploadTimeout, value);
        }

        /// <summary>
        /// Sets the specified timeout in milliseconds of blocking read operations for acquisition.
        /// When stream.read_stream operation is blocked for this time, the timeout result is returned, a value of -1 indicates an infinite wait time.
        /// This behaviour of read call allows to check regularly on whether the blocking read operation should be aborted.
        /// 
        /// This property must be set before starting the acquisition.
        /// </summary>
        public int AcquisitionStreamReadTimeout
        {
            get => acquisitionStreamReadTimeout;
            set => this.SetProperty(ref acquisitionStreamReadTimeout, value);
        }

        /// <summary>
        /// Set a callback allowing the user to customize the <see cref="Velteto.NTsil.Core.SslClientOptions"/> used
        /// when trying to connect to a test set. The callback may return null to indicate that a connection should not be tried.
        /// If no callback is provided then
        /// <see cref="Velteto.NTsil.Core.SslClientOptions{T}.WithDefaultServerCertificateValidation{T}"/>,
        /// specifying the <see cref="CacheAssociationKeyNameStyle.Legacy"/> will be used.
        /// </summary>
        public Func<SslClientContext, System.Threading.Tasks.Task<SslClientOptions>> SslClientOptionsCallback { get; set; }

        /// <summary>
        /// One instance is created per options object and is read only, so callers change its
        /// contents, not the reference.
        /// </summary>
        public AssociationHostInfo AssociationHostInfo { get; } = new AssociationHostInfo();
    }

    /// <summary>
    /// Identifies the test set a connection is being tried for, so the SSL callback can choose
    /// options for each device.
    /// </summary>
    public class SslClientContext
    {
        public SslClientContext(string model, string serialNumber)
        {
            Model = model;
            SerialNumber = serialNumber;
        }

        public string Model { get; }

        public string SerialNumber { get; }
    }
}
