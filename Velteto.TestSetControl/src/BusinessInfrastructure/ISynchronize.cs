using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Configures time synchronization by mode or by PTP. Call RequestAsync before configuring.
    /// </summary>
    public interface ISynchronize : ITestSetFunctionality, INotifyPropertyChanged, ISynchronizeStatus
    {
        /// <summary>
        /// List of currently supported synchronization modes.
        /// </summary>
        IReadOnlyList<SynchronizationMode> AvailableSynchronizationModes { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is running as master clock
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is running as master clock; otherwise, <c>false</c>.
        /// </value>
        bool IsRunningAsMasterClock { get; }

        /// <summary>
        /// Retrieves the ClockId.
        /// </summary>
        /// <value>
        /// the ClockId.
        /// </value>
        string ClockId { get; }

        /// <summary>
        /// Requests the test set functionality.
        /// </summary>
        Task RequestAsync();

        /// <summary>
        /// Configures the synchronization behavior according to the specified synchronization mode.
        /// </summary>
        /// <param name="mode">Synchronization mode (external IRIG, external 1/2 PPS or internal oscillator).</param>
        Task ConfigureAsync(SynchronizationMode mode);

        /// <summary>
        /// Configures the PTP synchronization behavior and starts it.
        /// </summary>
        /// <param name="ptpConfig">PTP Configuration.</param>
        Task ConfigureAsync(PtpConfig ptpConfig);

        /// <summary>
        /// Gets the actual date time of the system time.
        /// </summary>
        /// <remarks>
        /// ITM: If the synchro source is PTP, local time is converted using leap seconds and other parameters
        /// received from the PTP Grand Master.
        ///
        /// CMC: If the synchro source is PTP, local time is converted into UTC using leap seconds and other parameters
        /// received from the PTP Grand Master for conversion.
        /// </remarks>
        /// <returns>System time.</returns>
        Task<DateTime> GetDateTimeAsync();

        /// <summary>
        /// Gets the TAI time offset i.e. time difference to UTC time.
        /// </summary>
        /// <remarks>
        /// On RTOS platforms:
        /// Synchronization should be activated on both instances. The master will then track the monotonic time locally,
        /// while the slave corrects its TAI time enough to get into a synchronous state.
        /// 
        /// On Linux platforms:
        /// Local time is always synchronized, so the timeOffset can be directly read.
        ///
        /// On all platforms:
        /// If both test sets are switched off while their TAI time offset is not zero and is active,
        /// the relationship between the monotonic time and the actual UTC time is lost.
        /// Once a test set is switched on again, the tasks that acquire TAI time may need to wait until they
        /// can get a valid result. How long it will take depends on each test set's accuracy.
        /// </remarks>
        /// <returns>TAI time offset.</returns>
        Task<int> GetTaiOffsetAsync();
    }
}
