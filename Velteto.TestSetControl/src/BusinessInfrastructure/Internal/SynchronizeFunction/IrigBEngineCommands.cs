using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
    /// <summary>
    /// Commands corresponding to the CMC 356 TSIL IRIG-B clock synchronization interface.
    /// </summary>
    internal class IrigBEngineCommands
    {
        readonly IEngine engine;

        public IrigBEngineCommands(IEngine engine)
        {
            this.engine = engine;
        }

        /// <summary>
        /// Configure the IRIG-B system clock synchronization.
        /// </summary>
        public Task ConfigureAsync()
        {
            return this.engine.EnqueueTask(client =>
                {
                    var commands = new[] { "sys:time:cfg(2)" };                     // Interaction with IRIG-B and PTP
                    return client.Exec(commands);
                });
        }

        /// <summary>
        /// Initialize the IRIG-B system clock synchronization.
        /// </summary>
        /// <param name="fullInit">
        /// determines if the time-mode should be reset to "Calibrated"
        /// and the timebase to "External".
        /// In legacy linux engines, the configuration seems to be lost when
        /// changing configuration. To prevent that, use fullInit = true.
        /// </param>
        public Task InitializeAsync(bool fullInit)
        {
            // The full-init commands are placed before this one, so the time mode and timebase are
            // set before cfg(2).
            var commands = new[] { "sys:time:cfg(2)" };                     // Interaction with IRIG-B and PTP
            if (fullInit)
            {
                commands = new[]
                {
                    "out:ana:timemode(cal)",                           // Reset to Calibrated Time Mode
                    "sys:timebase:source(ext)",                        // Set timebase to External
                }.Concat(commands).ToArray();
            }
            return this.engine.EnqueueTask(client => client.Exec(commands));
        }

        /// <summary>
        /// Parse the answer of the command scan() for IRIG-B system clock synchronization.
        /// </summary>
        /// <param name="result">the result to parse</param>
        /// <returns>
        /// Returns true if a source for system clock synchronization with
        /// IRIG-B is detected in the network, otherwise false.
        /// </returns>
        public static bool ParseScanResult(string? result)
        {
            // Only the first result field is read; any value other than 1 counts as no source.
            return SC.ParseInt(SC.ParseResult(result)[0]) == 1;
        }

        /// <summary>
        /// <para>Parse results of 'sys:status:dev(IRIGB)?' and 'sys:time:dt' into the corresponding <see cref="InternalSyncStatus"/>.</para>
        /// <para>The clock synchronization is in one of these states.</para>
        /// </summary>
        /// <param name="irigBStatusResult">result of the command 'sys:status:dev(IRIGB)?'</param>
        /// <param name="dateTime">result of the command 'sys:time:dt'</param>
        public static InternalSyncStatus ParseSynchronizationStatus(string? irigBStatusResult, string? dateTime)
        {
            var irigBStatus = GetIrigBErrors(irigBStatusResult);

            // A date-time field of 0 with no IRIG-B errors counts as uncalibrated.
            var dt = SC.ParseInt(SC.ParseResult(dateTime)[0]);

            if (irigBStatus == IrigBErrors.None)
            {
                if (dt == 0)
                {
                    return InternalSyncStatus.Uncalibrated;
                }

                return InternalSyncStatus.ReadyToInitialize;
            }

            return GetSyncStatusForIrigBErrors(irigBStatus);
        }

        /// <remarks>Will be replaced when version 3.x engines are not supported anymore.</remarks>
        /// <deprecated>Use <see cref="ParseSynchronizationStatus(string,string)"/> instead.</deprecated>
        public static InternalSyncStatus GetSynchronizationStatus(string? irigBStatusResult, string? timeBaseStatus)
        {
            var irigBStatus = GetIrigBErrors(irigBStatusResult);

            // The older form reads the second field of the timebase answer instead of the
            // date-time.
            var timeBase = SC.ParseInt(SC.ParseResult(timeBaseStatus)[1]);

            if (irigBStatus == IrigBErrors.None)
            {
                if (timeBase == 0)
                {
                    return InternalSyncStatus.Uncalibrated;
                }

                return InternalSyncStatus.ReadyToInitialize;
            }

            return GetSyncStatusForIrigBErrors(irigBStatus);
        }


        private static IrigBErrors GetIrigBErrors(string? irigBStatusResult)
        {
            var irigBStatus = (IrigBErrors)SC.ParseUInt(SC.ParseResult(irigBStatusResult)[0]);
            Log.Default.Trace("IrigBErrors: {0}", irigBStatus);
            return irigBStatus;
        }

        /// <summary>
        /// A frame or bit error means no usable signal; other error flags still count as listening.
        /// </summary>
        private static InternalSyncStatus GetSyncStatusForIrigBErrors(IrigBErrors irigBErrors)
        {
            if (!irigBErrors.HasFlag(IrigBErrors.DecoderFrameOrBitError))
            {
                return InternalSyncStatus.Listening;
            }

            return InternalSyncStatus.NotConnected;
        }
    }
}
