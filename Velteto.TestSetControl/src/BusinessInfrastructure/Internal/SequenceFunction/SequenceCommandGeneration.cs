/*
 * Turns the queued sequence command list into device command strings, after first giving labels
 * jump positions. Waits are numbered in list order; the begin label takes position 0, and the end
 * label takes the position after the last wait, but each only when some wait jumps to it. Each
 * wait's jump is its target's position minus its own. Helper generators render block contents and
 * value commands, and combined triggers are rendered by recursion. The board version changes only
 * how the external time trigger is written.
 */
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.CircuitBreakerSimulationFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction;
using Velteto.TestSetControl.Foundation;
using Velteto.TestSetControl.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    /// <summary>
    /// Creates comand strings for sequence commands.
    /// </summary>
    internal static class SequenceCommandGeneration
    {
        public static IReadOnlyList<string> BuildCommands(IReadOnlyList<SequenceCommand> commands, NetBoardVersion netBoardVersion)
        {
            var result = new List<string>();
            var index = 0;

            var allSequenceWaitCommands = commands.OfType<SequenceWaitCommand>().ToArray();

            var beginLabel = commands.OfType<SequenceBeginCommand>().Select(bc => bc.Label).FirstOrDefault();
            var endLabel = commands.OfType<SequenceEndCommand>().Select(ec => ec.Label).FirstOrDefault();

            // A begin or end label gets a position only when some wait jumps to it, so unused ones
            // do not shift the numbering.
            var isBeginLabelNeeded = beginLabel != null && allSequenceWaitCommands.Any(c => c.TimeoutTarget == beginLabel || c.TriggerTarget == beginLabel);
            var isEndLabelNeeded = endLabel != null && allSequenceWaitCommands.Any(c => c.TimeoutTarget == endLabel || c.TriggerTarget == endLabel);
            var sequenceLabelPositions = new Dictionary<ISequenceLabel, int>();

            // Example: with both labels targeted and waits A, B and C, the positions are begin 0,
            // A 1, B 2, C 3 and end 4; C jumping to A writes -2, and A jumping to end writes 3.
            if (isBeginLabelNeeded)
            {
                sequenceLabelPositions.Add(beginLabel, index);
                index++;
            }

            foreach (var command in allSequenceWaitCommands)
            {
                // Each wait label is added once; two waits sharing a label make Add throw.
                sequenceLabelPositions.Add(command.Label, index);
                index++;
            }

            if (isEndLabelNeeded)
            {
                sequenceLabelPositions.Add(endLabel, index);
            }

            // The checks are independent, so a SequenceBeginCommand, being a SequenceBlock, also
            // gets its block commands after seq:begin.
            foreach (var command in commands)
            {
                if (command is SequenceBeginCommand)
                {
                    result.AddRange(new[] { "seq:clr", "seq:begin" });
                }

                if (command is SequenceEndCommand)
                {
                    result.Add("seq:end");
                    // Value commands placed directly in the list rather than in a block are all
                    // written here, after seq:end, wherever they appeared in the list.
                    result.AddRange(BuildSequenceValueCommands(commands.OfType<SequenceValueCommand>().ToArray()));
                }

                if (command is SequenceWaitCommand waitCommand)
                {
                    result.Add(BuildSequenceWaitCommand(waitCommand, sequenceLabelPositions, netBoardVersion));
                }

                if (command is SequenceBlock actionCommand)
                {
                    result.AddRange(EventBufferCommandGeneration.BuildCommands(actionCommand.EventBufferCommands));
                    result.AddRange(BuildSequenceValueCommands(actionCommand.SequenceValueCommands));

                    result.AddRange(AnalogOutputCommandGeneration.BuildCommands(actionCommand.AnalogOutputCommands));
                    result.AddRange(BinaryOutputCommandGeneration.BuildCommands(actionCommand.BinaryOutputCommands));
                    result.AddRange(TravelingWaveCommandGeneration.BuildCommands(actionCommand.TravelingWaveTriggerCommands));
                }
            }

            return result;
        }

        /// <summary>
        /// Each recognized type maps to one string, e.g. a SequenceSetLoopCommand with 3 gives
        /// seq:set(loop,3); counter indexes arrive one-based. Any other value command type adds
        /// nothing.
        /// </summary>
        private static IReadOnlyList<string> BuildSequenceValueCommands(IReadOnlyList<SequenceValueCommand> commands)
        {
            var result = new List<string>();

            foreach (var command in commands)
            {
                if (command is SequenceCircuitBreakerCommand cbSimCommand)
                {
                    result.Add(CircuitBreakerSimulationCommandGeneration.BuildCircuitBreakerCommand(cbSimCommand));
                }

                if (command is SequenceAddCounterValueCommand addCounterCommand)
                {
                    result.Add(SC.Format("seq:add(count({0}),{1})", addCounterCommand.CounterIndex, addCounterCommand.Value));
                }

                if (command is SequenceSetCounterCommand setCounterCommand)
                {
                    result.Add(SC.Format("seq:set(count({0}),{1})", setCounterCommand.CounterIndex, setCounterCommand.Value));
                }

                if (command is SequenceSetTimerCommand setTimerCommand)
                {
                    result.Add(SC.Format("seq:set(timer,{0})", setTimerCommand.Value));
                }

                if (command is SequenceSetLoopCommand setLoopCommand)
                {
                    result.Add(SC.Format("seq:set(loop,{0})", setLoopCommand.Value));
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the trigger and its jump, then the timeout in seconds and its jump, separated by
        /// commas; a missing target means 1, the next wait. A wait with neither a trigger nor a
        /// timeout gives seq:wait(). A target label that has no position throws on lookup.
        /// </summary>
        private static string BuildSequenceWaitCommand(SequenceWaitCommand command, IReadOnlyDictionary<ISequenceLabel, int> sequenceLabelPositions, NetBoardVersion netBoardVersion)
        {
            var sb = new StringBuilder();
            sb.Append("seq:wait(");

            if (command.Trigger != null)
            {
                // Example: a wait at position 3 targeting position 1 writes -2.
                var triggerTargetPosition = command.TriggerTarget != null
                    ? sequenceLabelPositions[command.TriggerTarget] - sequenceLabelPositions[command.Label]
                    : 1;
                sb.Append(SC.Format("{0},{1}", BuildTrigger(command.Trigger, netBoardVersion), triggerTargetPosition));
                if (command.Timeout.HasValue)
                {
                    sb.Append(',');
                }
            }

            if (command.Timeout.HasValue)
            {
                var timeoutTargetPosition = command.TimeoutTarget != null
                    ? sequenceLabelPositions[command.TimeoutTarget] - sequenceLabelPositions[command.Label]
                    : 1;
                sb.Append(SC.Format("{0},{1}", command.Timeout.Value.TotalSeconds, timeoutTargetPosition));
            }

            sb.Append(')');
            return sb.ToString();
        }

        /// <summary>
        /// And and Or triggers recurse into their parts and join the results with the words and or
        /// or; unrecognized trigger types render as an empty string.
        /// </summary>
        private static string BuildTrigger(ITrigger trigger, NetBoardVersion netBoardVersion)
        {
            if (trigger is AndTrigger andTrigger)
            {
                return string.Join(" and ", andTrigger.Triggers.Select(x => BuildTrigger(x, netBoardVersion)));
            }
            else if (trigger is OrTrigger orTrigger)
            {
                return string.Join(" or ", orTrigger.Triggers.Select(x => BuildTrigger(x, netBoardVersion)));
            }
            else if (trigger is BinaryEventTrigger binaryEventTrigger)
            {
                var binaryInput = (BinaryInput)binaryEventTrigger.BinaryInput;
                // The module index is written as is and the bitmask index one-based, e.g. module 1
                // with bitmask index 0 gives change(bin(1:1)).
                return SC.Format("change(bin({0}:{1}))", binaryInput.ModuleIndex, binaryInput.BitmaskIndex + 1);
            }
            else if (trigger is BinaryStateTrigger binaryStateTrigger)
            {
                var binaryInput = (BinaryInput)binaryStateTrigger.BinaryInput;
                var command = binaryStateTrigger.IsClosed ? "bin({0}:{1})" : "not(bin({0}:{1}))";
                return SC.Format(command, binaryInput.ModuleIndex, binaryInput.BitmaskIndex + 1);
            }
            else if (trigger is CounterTrigger counterTrigger)
            {
                // The zero-based counter index is written one-based, e.g. index 0 with IsZero
                // gives count(1)=0.
                return SC.Format(counterTrigger.IsZero ? "count({0})=0" : "count({0})<>0", counterTrigger.Index + 1);
            }
            else if (trigger is LoopTrigger loopTrigger)
            {
                return loopTrigger.IsZero ? "loop=0" : "loop<>0";
            }
            else if (trigger is OverloadTrigger overloadTrigger)
            {
                return SC.Format("ovl({0})", ((Channel)overloadTrigger.Channel).ToCmd());
            }
            else if (trigger is ExternalTimeTrigger)
            {
                // NET1 boards use exttime(1); all other versions use abstime(1).
                return netBoardVersion == NetBoardVersion.NET1 ? "exttime(1)" : "abstime(1)";
            }
            else
            {
                return string.Empty;
            }
        }
    }
}
