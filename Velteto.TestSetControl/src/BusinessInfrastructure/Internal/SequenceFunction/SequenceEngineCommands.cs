/*
 * Starts sequence execution on the engine, either immediately or at a given time. Without a time,
 * one queued task sends only "seq:exec". With a time, one queued Exec sends three commands in
 * order: the timebase status query, "seq:exec", and a seq:set carrying the date fields. The second
 * field of the status reply must be 1, otherwise a TestSetException with PLLockedFailed is thrown.
 * That check runs after all three commands have been sent.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    using System;
    using System.Threading.Tasks;
    using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class SequenceEngineCommands
    {
        /// <summary>
        /// Message texts giving the accepted ranges for counter index, counter value and timer
        /// value.
        /// </summary>
        internal const string exceptionCounterIndex = "The counter index can be 0 or 1.";
        internal const string exceptionCounterValue = "The counter value must be bigger than 0.";
        internal const string exceptionTimerValue = "The timer value must be bigger than 0 and smaller or equal to 838.";
        private readonly IEngine engine;

        public SequenceEngineCommands(IEngine engine)
        {
            this.engine = engine;
        }

        public Task StartExecutionAsync(DateTime? dateTime)
        {
            return dateTime.HasValue
                                ? this.engine.EnqueueTask(client =>
                                    {
                                        // Index [0] takes the reply to the first command, the
                                        // status query, and [1] is the second field of that reply.
                                        var timeBase = SC.ParseInt(SC.ParseResult(
                                            client.Exec(
                                                "sys:timebase:status?",
                                                "seq:exec",
                                                this.engine.NetBoardVersion == NetBoardVersion.NET1
                                                    ? "seq:set(exttime(1),{0},{1},{2},{3},{4},{5})".Format(
                                                        dateTime.Value.Year,
                                                        dateTime.Value.Month,
                                                        dateTime.Value.Day,
                                                        dateTime.Value.Hour,
                                                        dateTime.Value.Minute,
                                                        dateTime.Value.Second)
                                                    : "seq:set(abstime(1),{0},{1},{2},{3},{4},{5},{6})".Format(
                                                        dateTime.Value.Year,
                                                        dateTime.Value.Month,
                                                        dateTime.Value.Day,
                                                        dateTime.Value.Hour,
                                                        dateTime.Value.Minute,
                                                        dateTime.Value.Second,
                                                        dateTime.Value.Millisecond * 1000000))[0])[1]);

                                        // Any value other than 1 fails, including 0.
                                        if (timeBase != 1)
                                        {
                                            throw new TestSetException(
                                                "Test set is not locked. PLLocked: " + timeBase,
                                                null,
                                                EngineErrorCode.PLLockedFailed);
                                        }
                                    })
                                : this.engine.EnqueueTask(client => client.Exec("seq:exec"));
        }
    }
}
