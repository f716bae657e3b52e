/*
 * Collects commands for one test set and sends them to the engine as text commands in batches.
 * AddCommand appends to a pending list, routing output, value, traveling-wave and event-buffer
 * commands into the latest sequence block while that block is still open. ExecuteAsync passes a
 * snapshot of the list to RequestCommandExecutionAsync. That method prepares user signals, moves
 * harmonic-related commands out of blocks, converts everything to strings and runs them in one
 * queued engine task. LoadAnalogOutputStepValuesAsync can send top-level step changes ahead of
 * that, and going offline drops whatever is pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.TravelingWaveFunction;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction
{
    internal class CommandExecution : ICommandExecution
    {
        private readonly IEngine engine;

        /// <summary>
        /// Pending top-level commands in insertion order; sequence blocks in it also hold the
        /// commands routed into them.
        /// </summary>
        private readonly List<Command> commands;

        public CommandExecution(IEngine engine)
        {
            this.engine = engine;
            // Pending commands are discarded whenever the engine goes offline.
            engine.Offline += EngineOffline;
            commands = new List<Command>();
        }


        public void AddCommand(Command command)
        {
            SequenceBlock block = commands.OfType<SequenceBlock>().LastOrDefault();
            SequenceEndCommand end = commands.OfType<SequenceEndCommand>().LastOrDefault();
            // A block is open only when no SequenceEndCommand follows it; with the block at index
            // 2 and an end at index 5, the block is closed and the command goes to the top level.
            if (block != null && (end != null) && (commands.IndexOf(block) < commands.IndexOf(end)))
            {
                block = null;
            }
            if (block != null)
            {
                if (command is AnalogOutputCommand analogOutputCommand)
                {
                    // Consecutive on/off commands with equal On and OnZeroCrossing flags and
                    // non-empty channels are merged: if the last one switches A on and the new one
                    // B, the last one's Channels becomes A, B and the new object is dropped.
                    if (block.AnalogOutputCommands.LastOrDefault() is AnalogOutputOnOffCommand analogOutputOnOffCommand
                        && command is AnalogOutputOnOffCommand newAnalogOutputOnOffCommand
                        && analogOutputOnOffCommand.On == newAnalogOutputOnOffCommand.On
                        && analogOutputOnOffCommand.OnZeroCrossing == newAnalogOutputOnOffCommand.OnZeroCrossing
                        && analogOutputOnOffCommand.Channels.Any()
                        && newAnalogOutputOnOffCommand.Channels.Any())
                    {
                        analogOutputOnOffCommand.Channels = new List<Channel>(analogOutputOnOffCommand.Channels.Concat(newAnalogOutputOnOffCommand.Channels));
                    }
                    else
                    {
                        block.AnalogOutputCommands.Add(analogOutputCommand);
                    }
                    return;
                }
                if (command is BinaryOutputCommand binaryOutputCommand)
                {
                    block.BinaryOutputCommands.Add(binaryOutputCommand);
                    return;
                }
                if (command is SequenceValueCommand valueCommand)
                {
                    block.SequenceValueCommands.Add(valueCommand);
                    return;
                }
                if (command is TravelingWaveTriggerCommand travelingWaveCommand)
                {
                    block.TravelingWaveTriggerCommands.Add(travelingWaveCommand);
                    return;
                }
                if (command is EventBufferCommand eventBufferCommand)
                {
                    block.EventBufferCommands.Add(eventBufferCommand);
                    return;
                }
            }
            // Reached with no open block, or for types not routed above, including SequenceBlock
            // and SequenceEndCommand, which open or close a block for later calls.
            commands.Add(command);
        }

        public async Task ExecuteAsync()
        {
            // Copy and clear before awaiting, so commands added while the engine works form a new
            // batch and are not sent twice.
            var localCommands = commands.ToArray();
            commands.Clear();

            await RequestCommandExecutionAsync(engine, localCommands);
        }

        public async Task LoadAnalogOutputStepValuesAsync()
        {
            // Only top-level amplitude, phase and frequency changes are picked; ones routed into a
            // block are not in this list.
            var stepCommands = commands.OfType<AnalogOutputChangeCommand>()
                .Where(x => x is AnalogOutputAmplitudeChangeCommand || x is AnalogOutputPhaseChangeCommand || x is AnalogOutputFrequencyChangeCommand).ToArray();

            if (stepCommands.Any())
            {
                var stringCommands = new List<string>(AnalogOutputCommandGeneration.BuildCommands(stepCommands));
                stringCommands.Add("out:ana:step(load)");
                await engine.EnqueueTask(client => client.Exec(stringCommands));
                // Removed only after the engine call completes, so ExecuteAsync does not resend
                // them; if the call throws they stay pending.
                commands.RemoveAll(x => stepCommands.Contains(x));
            }
        }

        private void EngineOffline(object sender, EventArgs e)
        {
            commands.Clear();
        }

        private static async Task RequestCommandExecutionAsync(IEngine engine, IReadOnlyList<Command> commands)
        {
            Log.Default.Trace(engine.TestSetId, "CommandExecution:RequestCommandExecution");

            var localCommands = commands.ToList();

            IReadOnlyList<AnalogOutputUserSignalChangeCommand> userSignalCommands = FindCommands<AnalogOutputUserSignalChangeCommand>(commands);
            var userSignalCommandGeneration = new AnalogOutputUserSignalCommandGeneration(new UserSignalEngineCommands(engine));
            // User signals are prepared before anything else is built, including ones nested in
            // blocks.
            await userSignalCommandGeneration.PrepareUserSignalsAsync(userSignalCommands);

            var sequenceCommands = commands.OfType<SequenceCommand>().ToArray();
            foreach (AnalogOutputHarmonicChangeCommand command in FindCommands<AnalogOutputHarmonicChangeCommand>(sequenceCommands))
            {
                // Each harmonic change found in a block pulls that block's non-step changes for
                // the same signal out and inserts them before the first SequenceBlock, so they are
                // sent as setup ahead of the sequence.
                localCommands.InsertRange(localCommands.FindIndex(cm => cm is SequenceBlock), FindAndRemoveCorrespondingHarmonicCommands(sequenceCommands, command));
            }

            var engineCommands = new List<string>();
            int sequenceBlockIndex = localCommands.FindIndex(cm => cm is SequenceBlock);
            if (sequenceBlockIndex != -1)
            {
                // Only commands before the first block become setup strings, grouped analog, then
                // binary, then event buffer regardless of their order; the sequence part comes
                // from every SequenceCommand of the original list, whose blocks now lack the moved
                // commands.
                var commandsBeforeSequenceBlock = localCommands.GetRange(0, sequenceBlockIndex).ToArray();
                engineCommands.AddRange(AnalogOutputCommandGeneration.BuildCommands(commandsBeforeSequenceBlock.OfType<AnalogOutputCommand>().ToArray()));
                engineCommands.AddRange(BinaryOutputCommandGeneration.BuildCommands(commandsBeforeSequenceBlock.OfType<BinaryOutputCommand>().ToArray()));
                engineCommands.AddRange(EventBufferCommandGeneration.BuildCommands(commandsBeforeSequenceBlock.OfType<EventBufferCommand>().ToArray()));
                engineCommands.AddRange(SequenceCommandGeneration.BuildCommands(sequenceCommands, engine.NetBoardVersion));
            }
            else
            {
                // Without a block, all top-level commands are converted in the same grouping.
                engineCommands.AddRange(AnalogOutputCommandGeneration.BuildCommands(commands.OfType<AnalogOutputCommand>().ToArray()));
                engineCommands.AddRange(BinaryOutputCommandGeneration.BuildCommands(commands.OfType<BinaryOutputCommand>().ToArray()));
                engineCommands.AddRange(EventBufferCommandGeneration.BuildCommands(commands.OfType<EventBufferCommand>().ToArray()));
            }

            await engine.EnqueueTask(client =>
            {
                if (engineCommands.Any())
                {
                    client.Exec(engineCommands);
                }
            });
        }

        /// <summary>
        /// Depth-first, in list order, a block's own match before its nested ones; inside blocks
        /// only the analog output, binary output and sequence value lists are searched.
        /// </summary>
        private static IReadOnlyList<T> FindCommands<T>(IEnumerable<Command> commandsToSearch)
            where T : Command
        {
            var foundCommands = new List<T>();
            foreach (Command command in commandsToSearch)
            {
                if (command is T foundCommand)
                {
                    foundCommands.Add(foundCommand);
                }
                if (command is SequenceBlock sequenceBlock)
                {
                    foundCommands.AddRange(FindCommands<T>(sequenceBlock.AnalogOutputCommands));
                    foundCommands.AddRange(FindCommands<T>(sequenceBlock.BinaryOutputCommands));
                    foundCommands.AddRange(FindCommands<T>(sequenceBlock.SequenceValueCommands));
                }
            }
            return foundCommands.ToArray();
        }

        private static IReadOnlyList<AnalogOutputChangeCommand> FindAndRemoveCorrespondingHarmonicCommands(IReadOnlyList<SequenceCommand> sequenceCommands, AnalogOutputHarmonicChangeCommand command)
        {
            foreach (SequenceCommand sequenceCommand in sequenceCommands)
            {
                if ((sequenceCommand is SequenceBlock sequenceBlock)
                    && sequenceBlock.AnalogOutputCommands.Contains(command))
                {
                    // Taken from the first block holding the harmonic command, removed from it and
                    // returned; with no such block an empty array is returned.
                    AnalogOutputChangeCommand[] foundCommands = sequenceBlock.AnalogOutputCommands.OfType<AnalogOutputChangeCommand>().Where(cm => cm.Signal == command.Signal && !cm.Step).ToArray();
                    foreach (AnalogOutputChangeCommand removeCommand in foundCommands.ToArray())
                    {
                        sequenceBlock.AnalogOutputCommands.Remove(removeCommand);
                    }
                    return foundCommands;
                }
            }
            return Array.Empty<AnalogOutputChangeCommand>();
        }
    }
}
