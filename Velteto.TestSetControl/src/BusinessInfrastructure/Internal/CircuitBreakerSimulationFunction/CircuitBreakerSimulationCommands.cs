using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CircuitBreakerSimulationFunction
{
    /// <summary>
    /// Class holding the CB simulations commands.
    /// </summary>
    internal class CircuitBreakerSimulationCommands
    {
        #region Constants
        public const string cbTripCommand  = "cb({0}):trip({1})";
        public const string cbCloseCommand = "cb({0}):close({1})";
        public const string cbLockCommand  = "cb({0}):lock";
        #endregion

        #region Attributes
        /// <summary>
        /// The engine used to execute commands.
        /// </summary>
        private readonly IEngine engine;

        /// <summary>
        /// The sequence command manager.
        /// </summary>
        private readonly CommandExecution commandExecution;
        #endregion

        #region Constructors
        /// <summary>
        /// Creates a new instance of the CircuitBreakerSimulationCommands class.
        /// </summary>
        /// <param name="engine">The engine used to execute commands.</param>
        /// <param name="commandExecution">The sequence command manager.</param>
        public CircuitBreakerSimulationCommands(IEngine engine, CommandExecution commandExecution)
        {
            this.engine = engine;
            this.commandExecution = commandExecution;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Sets the CB simulation configuration.
        /// </summary>
        /// <param name="circuitBreakerSimulations">A list of CB simulations.</param>
        /// <param name="maxSimulationsCount">The max number of CB simulations.</param>
        /// <returns>False, if the configuration is already set, otherwise true.</returns>
        public async Task<bool> QueueConfigCommandsAsync(IReadOnlyList<CircuitBreakerSimulationInstance> circuitBreakerSimulations,
                                                         int maxSimulationsCount)
        {
            // Nothing is sent when every slot on the device already matches the requested
            // configuration, so an unchanged setup is not cleared and restarted.
            if (await CompareConfigsAsync(circuitBreakerSimulations, maxSimulationsCount).ConfigureAwait(false))
            {
                return false;
            }
            var commands = new List<string>();

            // Simulation configuration
            int index = 0;
            // The position in the list becomes the device slot index, so the order of
            // circuitBreakerSimulations decides which slot each simulation uses.
            foreach(CircuitBreakerSimulationInstance cb in circuitBreakerSimulations)
            { 
                double tripTime = cb.TripTime;
                double closeTime = cb.CloseTime;
                double slope1 = cb.CB52ATrip;
                double slope2 = cb.CB52BTrip;
                double slope3 = cb.CB52AClose;
                double slope4 = cb.CB52BClose;

                // Each slot is cleared before it is defined, so trip, close or output definitions
                // left over from an earlier setup do not remain.
                commands.Add(SC.Format("cb({0}):def(clr)", index));
                // The four slope values are scaled by 0.01 before sending; for example, 50 becomes
                // 0.5. The third time value is always sent as 0, and EqualsCBTime expects that
                // same 0 when it compares.
                commands.Add(SC.Format("cb({0}):time({1},{2},0,{3},{4},{5},{6})", index, tripTime, closeTime, slope1 * 0.01, slope2 * 0.01, slope3 * 0.01, slope4 * 0.01));

                // Trip inputs are added before close inputs, and 52A outputs before 52B outputs.
                // The mode and start commands come only after all of them.
                AddBinaryInputCommands(commands, index, cb.TripInputs, true);
                AddBinaryInputCommands(commands, index, cb.CloseInputs, false);

                AddBinaryOutputCommands(commands, index, cb.CB52AOutputs, true);
                AddBinaryOutputCommands(commands, index, cb.CB52BOutputs, false);

                // Mode 1 is the value CompareConfigsAsync requires from each configured slot's
                // mode query.
                commands.Add(SC.Format("cb({0}):def(mode,1)", index));
                commands.Add(SC.Format("cb({0}):start(on)", index));

                ++index;
            }
            // Slots from the last configured index up to maxSimulationsCount are cleared. For
            // example, with 2 simulations and a maximum of 4, slots 2 and 3 are cleared. If the
            // list is longer than maxSimulationsCount, the count given to Enumerable.Range is
            // negative and it throws.
            commands.AddRange(Enumerable.Range(index, maxSimulationsCount - index).Select(i => SC.Format("cb({0}):def(clr)", i)));
            // All commands are sent together in one queued task, in the order they were built.
            await engine.EnqueueTask(client => client.Exec(commands)).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Compares the given CB simulations configuration with the CB simulations configuration running in the engine.
        /// </summary>
        /// <param name="cbSimulations">A list of CB simulations to compare.</param>
        /// <param name="maxSimulationsCount">The max number of CB simulations.</param>
        /// <returns>True, if the CB simulation configuration are equal, otherwise false.</returns>
        private async Task<bool> CompareConfigsAsync(IReadOnlyList<CircuitBreakerSimulationInstance> cbSimulations, int maxSimulationsCount)
        {
            // Collect commands
            var commands = new List<string>();
            // The result layout is: one status reply for every slot, then a mode reply and a time
            // reply for every slot, then sixteen routing replies for each configured slot only.
            // The comparison loops below read results in exactly this order, so the two must
            // change together.
            commands.AddRange(Enumerable.Range(0, maxSimulationsCount).Select(x => SC.Cmd($"cb({x}):status?")));
            commands.AddRange(Enumerable.Range(0, maxSimulationsCount).Select(x => new [] {
                SC.Cmd($"cb({x}):def?(mode)"),
                SC.Cmd($"cb({x}):time?")
            }).SelectMany(x => x));
            // The sixteen queries per configured slot follow the order of the EqualsIORouting
            // checks below: trip, close, 52A, 52B, each as three-pole first and then phases 1 to
            // 3.
            commands.AddRange(Enumerable.Range(0, cbSimulations.Count).Select(
                x => new FormattableString[] {
                    $"cb({x}):def?(trip, ext)",
                    $"cb({x}):def?(trip(1), ext)",
                    $"cb({x}):def?(trip(2), ext)",
                    $"cb({x}):def?(trip(3), ext)",
                    $"cb({x}):def?(close, ext)",
                    $"cb({x}):def?(close(1), ext)",
                    $"cb({x}):def?(close(2), ext)",
                    $"cb({x}):def?(close(3), ext)",
                    $"cb({x}):def?({OutputRoutingToString(0, cbSimulations[x].CB52AOutputs.Routing, true)}, ext)",
                    $"cb({x}):def?(cb52a(1), ext)",
                    $"cb({x}):def?(cb52a(2), ext)",
                    $"cb({x}):def?(cb52a(3), ext)",
                    $"cb({x}):def?({OutputRoutingToString(0, cbSimulations[x].CB52BOutputs.Routing, false)}, ext)",
                    $"cb({x}):def?(cb52b(1), ext)",
                    $"cb({x}):def?(cb52b(2), ext)",
                    $"cb({x}):def?(cb52b(3), ext)"}).SelectMany(t => t).Where(s => s != null).Select(SC.Cmd));

            // Execute commands
            string[] results = await engine.EnqueueTask(client => client.Exec((IReadOnlyList<string>)commands)).ConfigureAwait(false);
            // resultIndex is the only cursor into results. Every check must advance it by exactly
            // the number of replies it uses.
            int resultIndex = 0;

            // Compare results
            for (int i = 0; i < cbSimulations.Count; i++)
            {
                // Only the first three values of each status reply are checked. A configured slot
                // needs all three to be nonzero.
                var arr = SC.ParseResult(results[resultIndex]).Select(SC.ParseInt).ToArray();
                if (arr[0] == 0 || arr[1] == 0 || arr[2] == 0)
                {
                    return false;
                }

                ++resultIndex;
            }

            // An unused slot must report zero for all three status values, otherwise the device
            // still holds something there.
            for (int i = cbSimulations.Count; i < maxSimulationsCount; ++i)
            {
                var arr = SC.ParseResult(results[resultIndex]).Select(SC.ParseInt).ToArray();
                if (arr[0] != 0 || arr[1] != 0 || arr[2] != 0)
                {
                    return false;
                }

                ++resultIndex;
            }

            // Each slot has a mode reply followed by a time reply. Mode must be 1, which matches
            // the def(mode,1) sent during configuration.
            foreach (CircuitBreakerSimulationInstance cb in cbSimulations)
            {
                if (!SC.ParseInt(SC.ParseResult(results[resultIndex])[0]).Equals(1))
                {
                    return false;
                }

                // The pre-increment moves from the mode reply to the time reply, and the increment
                // below moves past it to the next slot's mode reply.
                if (!EqualsCBTime(results[++resultIndex], cb.TripTime, cb.CloseTime, cb.CB52ATrip, cb.CB52BTrip, cb.CB52AClose, cb.CB52BClose))
                {
                    return false;
                }

                ++resultIndex;
            }

            // An unused slot only needs its times to be zero. Its mode reply is skipped by the
            // pre-increment.
            for (int i = cbSimulations.Count; i < maxSimulationsCount; ++i)
            {
                if (!EqualsCBTime(results[++resultIndex], 0d, 0d, 0d, 0d, 0d, 0d))
                {
                    return false;
                }

                ++resultIndex;
            }

            foreach (CircuitBreakerSimulationInstance cb in cbSimulations)
            {
                // EqualsIORouting advances resultIndex by one reply per call, so these sixteen
                // calls consume exactly the sixteen routing replies queued for this slot.
                if (!EqualsIORouting(results, cb.TripInputs.ThreePoleInputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.TripInputs.PhaseL1Inputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.TripInputs.PhaseL2Inputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.TripInputs.PhaseL3Inputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CloseInputs.ThreePoleInputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CloseInputs.PhaseL1Inputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CloseInputs.PhaseL2Inputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CloseInputs.PhaseL3Inputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52AOutputs.ThreePoleOutputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52AOutputs.PhaseL1Outputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52AOutputs.PhaseL2Outputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52AOutputs.PhaseL3Outputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52BOutputs.ThreePoleOutputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52BOutputs.PhaseL1Outputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52BOutputs.PhaseL2Outputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }

                if (!EqualsIORouting(results, cb.CB52BOutputs.PhaseL3Outputs.Cast<BinaryIO>().ToArray(), ref resultIndex))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks whether the given CB simulation configuration equals the CB simulation configuration
        /// running in the engine.
        /// </summary>
        /// <param name="result">The CB simulation configuration running in the engine.</param>
        /// <param name="tripTime">Trip time value to be used for comparison.</param>
        /// <param name="closeTime">Close time value to be used for comparison.</param>
        /// <param name="cb52ATrip">CB 52A trip value to be used for comparison.</param>
        /// <param name="cb52BTrip">CB 52B trip value to be used for comparison.</param>
        /// <param name="cb52AClose">CB 52A close value to be used for comparison.</param>
        /// <param name="cb52BClose">CB 52B close value to be used for comparison.</param>
        /// <returns>True, if the CB simulation configuration are equal, otherwise false.</returns>
        private static bool EqualsCBTime(string result, double tripTime, double closeTime, double cb52ATrip, double cb52BTrip, double cb52AClose, double cb52BClose)
        {
            // Seven values are expected, in the same order as the time command sent during
            // configuration.
            var results = SC.ParseResult(result);

            if (!AboutEquals(tripTime, SC.ParseDouble(results[0]))) { return false; }
            if (!AboutEquals(closeTime, SC.ParseDouble(results[1]))) { return false; }
            // The third value is always sent as 0, so 0 is expected here too.
            if (!AboutEquals(0, SC.ParseDouble(results[2]))) { return false; }
            // The stored slopes are scaled by 0.01, the same way as when they were sent.
            if (!AboutEquals(cb52ATrip * 0.01, SC.ParseDouble(results[3]))) { return false; }
            if (!AboutEquals(cb52BTrip * 0.01, SC.ParseDouble(results[4]))) { return false; }
            if (!AboutEquals(cb52AClose * 0.01, SC.ParseDouble(results[5]))) { return false; }
            if (!AboutEquals(cb52BClose * 0.01, SC.ParseDouble(results[6]))) { return false; }

            return true;
        }

        /// <summary>
        /// Checks whether the given binary IO routing configuration equals the binary IO routing configuration
        /// running in the engine.
        /// </summary>
        /// <param name="commandResult">The binary IO configuration running in the engine.</param>
        /// <param name="binaryIO">The binary IO configuration to compare.</param>
        /// <param name="i">The index on which the engine's binary IO configuration is.</param>
        /// <returns>True, if the binary IO configuration are equal, otherwise false.</returns>
        private static bool EqualsIORouting(IReadOnlyList<string> commandResult, IReadOnlyList<BinaryIO> binaryIO, ref int i)
        {
            // The reply holds a module count followed by pairs of module index and bitmask. For an
            // empty binaryIO list, the count must be 0.
            var result = SC.ParseResult(commandResult[i++]);
            // Duplicate module indices are counted once, so the count from the device is compared
            // against distinct modules.
            var usedModules = binaryIO.Select(x => x.ModuleIndex).Distinct().ToArray();
            if (usedModules.Length != SC.ParseInt(result[0]))
            {
                return false;
            }

            // If the reply has an odd trailing value, result[j + 1] will be out of range.
            for (int j = 1; j < result.Length; j += 2)
            {
                int moduleIdx = SC.ParseInt(result[j]);
                if (!usedModules.Contains(moduleIdx))
                {
                    return false;
                }
                uint bitmask = SC.ParseUInt(result[j + 1]);
                // The mask is built from zero-based bit indices; for example, bits 0 and 2 give 1
                // | 4 = 5. Aggregate never sees an empty sequence here, because moduleIdx was just
                // found in usedModules.
                int iodefMask = binaryIO.Where(x => x.ModuleIndex == moduleIdx).Select(x => 1 << x.BitmaskIndex).Aggregate((current, next) => current | next);
                if (bitmask != iodefMask)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets whether the first double value nearly equals the second double value.
        /// </summary>
        /// <param name="v1">The first double value.</param>
        /// <param name="v2">The second double value.</param>
        /// <param name="difference">The difference between the values.</param>
        /// <returns>True, if the first double value nearly equals the second double value.</returns>
        private static bool AboutEquals(double v1, double v2, double difference = 0.000001)
        {
            // The tolerance of 1e-6 absorbs rounding from the text round trip of the double
            // values. The comparison is strict, so a difference of exactly 1e-6 counts as unequal.
            return Math.Abs(v1 - v2) < difference;
        }

        /// <summary>
        /// Resets the CB simulations configurations.
        /// </summary>
        /// <param name="maxSimulationsCount">The number of idx to reset.</param>
        public Task QueueStopCommandAsync(int maxSimulationsCount)
        {
            // Every slot from 0 to maxSimulationsCount minus 1 is cleared. A count of zero sends
            // an empty command list.
            string[] commands = Enumerable.Range(0, maxSimulationsCount).Select(i => SC.Format("cb({0}):def(clr)", i)).ToArray();
            return engine.EnqueueTask(client => client.Exec(commands));
        }

        /// <summary>
        /// Resets the initial states for the CB simulations.
        /// </summary>
        /// <param name="initialBreakerStates">The initial states of the CB simulations.</param>
        /// <param name="configuredSimulations">The configured CB simulations.</param>
        public async Task QueueResetInitialStatesCommandAsync(IReadOnlyCollection<CircuitBreakerInitialState> initialBreakerStates,
                                                              IReadOnlyList<CircuitBreakerSimulationInstance> configuredSimulations)
        {
            var commands = new List<string>();

            // Initial state open L1L2L3 or closed
            foreach (var initialState in initialBreakerStates)
            {
                // The slot index is the position in configuredSimulations. If the instance is not
                // in that list, IndexOf returns -1, and that value is sent as is.
                int index = configuredSimulations.IndexOf(initialState.CircuitBreakerSimulationInstance);
                // First, every breaker is either fully tripped or closed. Single-phase open states
                // start from closed here, because they are not OpenL1L2L3.
                commands.Add(SC.Format(initialState.InitialState == InitialBreakerState.OpenL1L2L3 ? cbTripCommand : cbCloseCommand, index, GetAsString(BreakerPhaseType.L1L2L3)));
            }
            await engine.EnqueueTask(client => client.Exec(commands)).ConfigureAwait(false);
            // The code waits for the longest trip or close time among the given states, so every
            // breaker has finished moving before the next step. With an empty collection, Max
            // throws InvalidOperationException.
            await Task.Delay(TimeSpanHelper.FromSeconds(initialBreakerStates.Select(x => Math.Max(x.CircuitBreakerSimulationInstance.TripTime, x.CircuitBreakerSimulationInstance.CloseTime)).Max())).ConfigureAwait(false);
            commands.Clear();

            // Trip if the CB is not closed
            foreach (var initialState in initialBreakerStates)
            {
                int index = configuredSimulations.IndexOf(initialState.CircuitBreakerSimulationInstance);
                // Only partial open states need a second step. OpenL1L2L3 was already tripped in
                // the first pass, and Closed must stay closed.
                if (IsSinglePhaseState(initialState.InitialState))
                {
                    commands.Add(SC.Format(cbTripCommand, index, GetAsString(ToBreakerPhaseType(initialState.InitialState))));
                }
            }

            if (commands.Any())
            {
                await engine.EnqueueTask(client => client.Exec(commands)).ConfigureAwait(false);
                // Only trip commands were sent, so the wait uses the longest trip time. It is
                // taken over all states, not just the ones that tripped.
                await Task.Delay(TimeSpanHelper.FromSeconds(initialBreakerStates.Select(x => x.CircuitBreakerSimulationInstance.TripTime).Max())).ConfigureAwait(false);
                commands.Clear();
            }

            // Locking comes last, after the breakers have reached their initial positions.
            foreach (var initialState in initialBreakerStates)
            {
                int index = configuredSimulations.IndexOf(initialState.CircuitBreakerSimulationInstance);
                if (initialState.IsLocked)
                {
                    commands.Add(SC.Format(cbLockCommand, index));
                }
            }

            if (commands.Any())
            {
                await engine.EnqueueTask(client => client.Exec(commands)).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Queues a CB close command.
        /// </summary>
        /// <param name="instance">The CB simulation instance.</param>
        /// <param name="breakerPhaseType">The phase on which to close the CB.</param>
        /// <param name="configuredSimulations">The configured CB simulations.</param>
        public void QueueCloseCommand(CircuitBreakerSimulationInstance instance, BreakerPhaseType breakerPhaseType, IReadOnlyList<CircuitBreakerSimulationInstance> configuredSimulations)
        {
            // True marks this as a close command; the open command below passes false. The command
            // is queued on the sequence and is not executed immediately.
            commandExecution.AddCommand(new SequenceCircuitBreakerCommand(configuredSimulations.IndexOf(instance), true, breakerPhaseType));
        }

        /// <summary>
        /// Queues a CB open command.
        /// </summary>
        /// <param name="instance">The CB simulation instance.</param>
        /// <param name="breakerPhaseType">The phase on which to open the CB.</param>
        /// <param name="configuredSimulations">The configured CB simulations.</param>
        public void QueueOpenCommand(CircuitBreakerSimulationInstance instance, BreakerPhaseType breakerPhaseType, IReadOnlyList<CircuitBreakerSimulationInstance> configuredSimulations)
        {
            commandExecution.AddCommand(new SequenceCircuitBreakerCommand(configuredSimulations.IndexOf(instance), false, breakerPhaseType));
        }

        /// <summary>
        /// Gets the max number of CB simulations.
        /// </summary>
        /// <returns>The max number of CB simulations.</returns>
        public Task<int> QueueMaxNumberOfSimulationsAsync()
        {
            // Only the first value of the cb:cfg? reply is used as the slot count.
            return engine.EnqueueTask(client => SC.ParseInt(SC.ParseResult(client.Exec("cb:cfg?"))[0]));
        }

        /// <summary>
        /// Converts a given breaker phase to its string equivalent.
        /// </summary>
        /// <param name="breakerPhaseType">The breaker phase to convert.</param>
        /// <returns>The string equivalent of the given breaker phase.</returns>
        public static string GetAsString(BreakerPhaseType breakerPhaseType)
        {
            string s;

            switch (breakerPhaseType)
            {
                case BreakerPhaseType.L1:
                    s = "1";
                    break;
                case BreakerPhaseType.L2:
                    s = "2";
                    break;
                case BreakerPhaseType.L3:
                    s = "3";
                    break;
                case BreakerPhaseType.L1L2:
                    s = "1, 2";
                    break;
                case BreakerPhaseType.L3L1:
                    // L3L1 is sent with the phase numbers in ascending order.
                    s = "1, 3";
                    break;
                case BreakerPhaseType.L2L3:
                    s = "2, 3";
                    break;
                case BreakerPhaseType.L1L2L3:
                    // Three-pole commands use "all" rather than a list of phases.
                    s = "all";
                    break;
                default:
                    throw new InvalidOperationException("unknown breaker phase type");
            }

            return s;
        }

        /// <summary>
        /// Converts a given initial breaker state to its breaker phase type equivalent.
        /// </summary>
        /// <param name="initialBreakerState">The initial breaker state to convert.</param>
        /// <returns>The breaker phase type equivalent.</returns>
        private static BreakerPhaseType ToBreakerPhaseType(InitialBreakerState initialBreakerState)
        {
            BreakerPhaseType breakerPhaseType;

            switch (initialBreakerState)
            {
                case InitialBreakerState.OpenL1:
                    breakerPhaseType = BreakerPhaseType.L1;
                    break;
                case InitialBreakerState.OpenL2:
                    breakerPhaseType = BreakerPhaseType.L2;
                    break;
                case InitialBreakerState.OpenL3:
                    breakerPhaseType = BreakerPhaseType.L3;
                    break;
                case InitialBreakerState.OpenL1L2:
                    breakerPhaseType = BreakerPhaseType.L1L2;
                    break;
                case InitialBreakerState.OpenL1L3:
                    breakerPhaseType = BreakerPhaseType.L3L1;
                    break;
                case InitialBreakerState.OpenL2L3:
                    breakerPhaseType = BreakerPhaseType.L2L3;
                    break;
                case InitialBreakerState.OpenL1L2L3:
                    breakerPhaseType = BreakerPhaseType.L1L2L3;
                    break;
                case InitialBreakerState.Closed:
                    // Closed maps to all three phases. It is only ever used with the close
                    // command, because IsSinglePhaseState excludes it from tripping.
                    breakerPhaseType = BreakerPhaseType.L1L2L3;
                    break;
                default:
                    throw new InvalidOperationException("unknown initial breaker state");
            }

            return breakerPhaseType;
        }

        /// <summary>
        /// Gets whether a given initial breaker state is a single phase state.
        /// </summary>
        /// <param name="initialBreakerState">The initial breaker state to check.</param>
        /// <returns>True, if the given state equals a single phase state, otherwise false.</returns>
        private static bool IsSinglePhaseState(InitialBreakerState initialBreakerState)
        {
            return initialBreakerState != InitialBreakerState.OpenL1L2L3 &&
                   initialBreakerState != InitialBreakerState.Closed;
        }

        /// <summary>
        /// Adds binary input commands to a command list.
        /// </summary>
        /// <param name="commands">The list where the new commands are appended.</param>
        /// <param name="index">The index of a CB simulation.</param>
        /// <param name="binaryInputs">The binary inputs of a CB simulation.</param>
        /// <param name="isTrip">Boolean value whether the trip or close function is used.</param>
        private static void AddBinaryInputCommands(IList<string> commands, int index,
            CircuitBreakerBinaryInputs binaryInputs, bool isTrip = true)
        {
            // A three-pole definition takes precedence. When it is present, per-phase inputs are
            // ignored and not sent.
            if (binaryInputs.ThreePoleInputs.Any())
            {
                commands.Add(AddBinaryInputCommand(index, binaryInputs.ThreePoleInputs, 0, isTrip));
                return;
            }

            if (binaryInputs.PhaseL1Inputs.Any())
            {
                commands.Add(AddBinaryInputCommand(index, binaryInputs.PhaseL1Inputs, 1, isTrip));
            }
            if (binaryInputs.PhaseL2Inputs.Any())
            {
                commands.Add(AddBinaryInputCommand(index, binaryInputs.PhaseL2Inputs, 2, isTrip));
            }
            if (binaryInputs.PhaseL3Inputs.Any())
            {
                commands.Add(AddBinaryInputCommand(index, binaryInputs.PhaseL3Inputs, 3, isTrip));
            }
        }

        /// <summary>
        /// Adds a binary input command.
        /// </summary>
        /// <param name="index">The index of a CB simulation.</param>
        /// <param name="binaryInputs">The binary inputs of a CB simulation.</param>
        /// <param name="phase">The control phase index.</param>
        /// <param name="isTrip">Boolean value whether the trip or close function is used.</param>
        /// <returns>
        /// A command.
        /// </returns>
        private static string AddBinaryInputCommand(int index, IReadOnlyList<IBinaryInput> binaryInputs, int phase,
            bool isTrip = true)
        {
            // Several inputs are combined with "or", so any one of them triggers. The device bit
            // number is the zero-based index plus 1; for example, module 1 with bit 0 gives
            // bin(1:1).
            var modules = string.Join(" or ", binaryInputs.Cast<BinaryInput>()
                .Select(x => SC.Format("bin({0}:{1})", x.ModuleIndex, x.BitmaskIndex + 1)));

            // Phase 0 stands for the three-pole definition and has no phase suffix; phases 1 to 3
            // produce, for example, trip(2).
            return SC.Cmd($"cb({index}):def({(isTrip ? "trip" : "close")}{(phase == 0 ? "" : $"({phase})")}, {modules})");
        }

        /// <summary>
        /// Adds binary output commands to a command list.
        /// </summary>
        /// <param name="commands">The list where the new commands are appended.</param>
        /// <param name="index">The index of a CB simulation.</param>
        /// <param name="binaryOutputs">The binary outputs of a CB simulation.</param>
        /// <param name="isCB52A">Boolean value whether the binary outputs for CB 52A or CB 52B are used.</param>
        private static void AddBinaryOutputCommands(IList<string> commands, int index,
            CircuitBreakerBinaryOutputs binaryOutputs, bool isCB52A = true)
        {
            // As with inputs, three-pole outputs take precedence and the per-phase outputs are
            // then skipped.
            if (binaryOutputs.ThreePoleOutputs.Any())
            {
                commands.Add(AddBinaryOutputCommand(index, binaryOutputs.ThreePoleOutputs, 0,
                    binaryOutputs.Routing, isCB52A));
                return;
            }

            if (binaryOutputs.PhaseL1Outputs.Any())
            {
                commands.Add(AddBinaryOutputCommand(index, binaryOutputs.PhaseL1Outputs, 1,
                    binaryOutputs.Routing, isCB52A));
            }
            if (binaryOutputs.PhaseL2Outputs.Any())
            {
                commands.Add(AddBinaryOutputCommand(index, binaryOutputs.PhaseL2Outputs, 2,
                    binaryOutputs.Routing, isCB52A));
            }
            if (binaryOutputs.PhaseL3Outputs.Any())
            {
                commands.Add(AddBinaryOutputCommand(index, binaryOutputs.PhaseL3Outputs, 3,
                    binaryOutputs.Routing, isCB52A));
            }
        }

        /// <summary>
        /// Adds a binary output command.
        /// </summary>
        /// <param name="index">The index of a CB simulation.</param>
        /// <param name="binaryOutputs">The binary outputs of a CB simulation.</param>
        /// <param name="phase">The control phase index.</param>
        /// <param name="routing">The routing of the binary output commands.</param>
        /// <param name="isCB52A">Boolean value whether the binary outputs for CB 52A or CB 52B are used.</param>
        /// <returns>A command.</returns>
        private static string AddBinaryOutputCommand(int index, IReadOnlyList<IBinaryOutput> binaryOutputs, int phase,
            BinaryOutputRouting routing, bool isCB52A = true)
        {
            // Outputs are joined with "and", unlike inputs, which are joined with "or".
            var modules = string.Join(" and ", binaryOutputs.Cast<BinaryOutput>()
                .Select(x => SC.Format("bin({0}:{1})", x.ModuleIndex, x.BitmaskIndex + 1)));

            return SC.Cmd($"cb({index}):def({OutputRoutingToString(phase, routing, isCB52A)}{(phase == 0 ? "" : $"({phase})")}, {modules})");
        }

        /// <summary>
        /// Converts a given binary output routing to its string equivalent.
        /// </summary>
        /// <param name="phase">The control phase index.</param>
        /// <param name="routing">The routing of the binary output commands.</param>
        /// <param name="isCB52A">Boolean value whether the binary outputs for CB 52A or CB 52B are used.</param>
        /// <returns>A command.</returns>
        private static string OutputRoutingToString(int phase, BinaryOutputRouting routing, bool isCB52A)
        {
            string s = isCB52A ? "cb52a" : "cb52b";

            // Only the three-pole definition carries the and/or routing word. CompareConfigsAsync
            // builds its three-pole queries with phase 0 so that they match.
            if (phase == 0)
            {
                s += " " + (routing == BinaryOutputRouting.And ? "and" : "or");
            }

            return s;
        }
        #endregion
    }
}
