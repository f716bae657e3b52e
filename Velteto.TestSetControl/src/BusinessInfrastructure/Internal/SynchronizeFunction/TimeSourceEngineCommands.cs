/*
 * Wraps the date-time query to the engine and provides static parsers that turn numeric codes from
 * replies into synchronization modes and statuses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SynchronizeFunction
{
    internal class TimeSourceEngineCommands
    {
        private readonly IEngine engine;

        public TimeSourceEngineCommands(IEngine engine)
        {
            this.engine = engine;
        }

        public Task<DateTime> GetDateTimeAsync()
        {
            // Runs in the engine's task queue; NET1 boards get the plain query with six fields,
            // other boards the extended one whose seventh field adds the sub-second part.
            return engine.EnqueueTask(client =>
            {
                var answers = SC.ParseResult(client.Exec(engine.NetBoardVersion == NetBoardVersion.NET1 ? "sys:time:datetime?" : "sys:time:datetime?(ext)"));

                int year = SC.ParseInt(answers[0]);
                int month = SC.ParseInt(answers[1]);
                int day = SC.ParseInt(answers[2]);
                int hour = SC.ParseInt(answers[3]);
                int minute = SC.ParseInt(answers[4]);
                int second = SC.ParseInt(answers[5]);
                // Integer division by 1,000,000 keeps whole milliseconds, e.g. 250,400,000 gives
                // 250; NET1 always yields 0.
                int millisecond = engine.NetBoardVersion == NetBoardVersion.NET1 ? 0 : SC.ParseInt(answers[6]) / 1000000;

                // The parts are taken as UTC; out-of-range values make the DateTime constructor
                // throw.
                return new System.DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);
            });
        }

        public static IReadOnlyList<SynchronizationMode> ParseAvailableSynchronizationModes(string result)
        {
            var modes = new List<SynchronizationMode>();

            // Null or empty replies yield an empty list; other codes are ignored, duplicates add a
            // mode once, and IrigB always precedes Ptp.
            if (!string.IsNullOrEmpty(result))
            {
                int[] synchronizationModes = SC.ParseResult(result).Select(SC.ParseInt).ToArray();

                if (synchronizationModes.Contains(2))
                {
                    modes.Add(SynchronizationMode.IrigB);
                }

                if (synchronizationModes.Contains(6))
                {
                    modes.Add(SynchronizationMode.Ptp);
                }
            }

            return modes;
        }

        public static SynchronizationMode GetSynchronizationMode(int modeId)
        {

            switch (modeId)
            {
                case 2:
                    return SynchronizationMode.IrigB;
                case 6:
                    return SynchronizationMode.Ptp;
                // Any other code, including ones ParseAvailableSynchronizationModes ignores, maps
                // to None.
                default:
                    return SynchronizationMode.None;
            }
        }

        public static SynchronizationStatus GetSynchronizationStatus(int statusId)
        {
            switch (statusId)
            {
                case 0:
                    return SynchronizationStatus.Uncalibrated;
                case 1:
                    return SynchronizationStatus.Synchronized;
                // Any code other than 0 or 1 reads as Disabled.
                default:
                    return SynchronizationStatus.Disabled;
            }
        }
    }
}
