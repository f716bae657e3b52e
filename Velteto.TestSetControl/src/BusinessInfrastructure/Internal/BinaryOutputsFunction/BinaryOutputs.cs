using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryOutputsFunction
{
    /// <summary>
    /// Represents the binary outputs functionality of a <see cref="TestSetFunctionality.Engine" />, providing operations related
    /// to the managed binary output instances.
    /// </summary>
    /// <seealso cref="TestSetFunctionality" />
    /// <seealso cref="IBinaryOutputs"/>
    internal class BinaryOutputs : TestSetFunctionality, IBinaryOutputs, ICommandExecution
    {
        #region Fields

        private readonly ResourceEngineCommands resourceEngineCommands;
        private readonly BinaryOutputEngineCommands binaryOutputEngineCommands;
        private readonly CommandExecution commandExecution;

        private IReadOnlyList<BinaryOutput> lockedBinaryOutputs;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryOutputs" /> class.
        /// </summary>
        /// <param name="engine">The engine.</param>
        /// <param name="resourceEngineCommands">The resource engine commands <see cref="TestSetControl.BusinessInfrastructure.Internal.EngineCommands.ResourceEngineCommands"/> of the <see cref="TestSetFunctionality.Engine"/>.</param>
        /// <param name="commandExecution">The command execution <see cref="TestSetControl.BusinessInfrastructure.Internal.SequenceFunction.CommandExecution"/> of the <see cref="TestSetFunctionality.Engine"/>.</param>
        public BinaryOutputs(IEngine engine, ResourceEngineCommands resourceEngineCommands, CommandExecution commandExecution)
            : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
            this.commandExecution = commandExecution;
            binaryOutputEngineCommands = new BinaryOutputEngineCommands(engine);
            lockedBinaryOutputs = Array.Empty<BinaryOutput>();
        }

        /// <summary>
        /// Gets currently locked instance of <see cref="BinaryOutput" />.
        /// </summary>
        public IReadOnlyList<IBinaryOutput> LockedBinaryOutputs => lockedBinaryOutputs;

        /// <summary>
        /// Locks specified instances of <see cref="BinaryOutput" />.
        /// </summary>
        /// <param name="binaryOutputs">The binary outputs.</param>
        /// <returns>The task.</returns>
        public async Task RequestAsync(IReadOnlyList<IBinaryOutput> binaryOutputs)
        {
            VerifyAccess();

            // Outputs already locked are left out so their resources are not locked twice; an
            // empty input still reaches the lock call with no resources.
            var newOutputs = binaryOutputs.Except(lockedBinaryOutputs).Cast<BinaryOutput>().ToArray();
            Log.Default.Trace(Engine.TestSetId, $"{nameof(BinaryOutputs)}:{nameof(RequestAsync)}: {{0}} binary outputs", newOutputs.Length);
            var resources = newOutputs.Select(b => b.Resource).ToArray();

            await resourceEngineCommands.LockResourcesAsync(this, resources).ConfigureAwait(false);
            
            // The list is only extended after the lock succeeds, so a failed lock leaves it
            // unchanged.
            Interlocked.Exchange(ref lockedBinaryOutputs, lockedBinaryOutputs.Concat(newOutputs).ToArray());
        }

        /// <summary>
        /// Unlocks currently locked instances of <see cref="BinaryOutput" />.
        /// </summary>
        /// <returns>The task.</returns>
        public override async Task ReleaseAsync()
        {
            VerifyAccess();
            Log.Default.Trace(Engine.TestSetId, $"{nameof(BinaryOutputs)}:{nameof(ReleaseAsync)}");

            var resources = lockedBinaryOutputs.Select(b => b.Resource).ToArray();

            if (!resources.Any())
            {
                return;
            }

            // The local list is cleared before the unlock is awaited, so a failing unlock still
            // leaves nothing recorded as locked.
            Interlocked.Exchange(ref lockedBinaryOutputs, Array.Empty<BinaryOutput>());

            await resourceEngineCommands.UnlockResourcesAsync(this, resources).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the available binary outputs.
        /// </summary>
        /// <param name="virtualOutputs">if set to <c>true</c> virtual outputs should be considered.</param>
        /// <returns>The task with the result containing the available binary outputs.</returns>
        public Task<IReadOnlyList<IBinaryOutput>> GetAvailableOutputsAsync(bool virtualOutputs = false)
        {
            VerifyAccess();
            Log.Default.Trace(Engine.TestSetId, $"{nameof(BinaryOutputs)}:{nameof(GetAvailableOutputsAsync)}");
            return binaryOutputEngineCommands.QueueGetAvailableBinaryOutputsAsync(virtualOutputs);
        }

        /// <summary>
        /// Configures the specified binary outputs.
        /// </summary>
        /// <param name="configurations">Configurations of the binary outputs (only Name property is supported).</param>
        /// <returns>The task.</returns>
        public Task ConfigureOutputsAsync(IReadOnlyList<BinaryOutputConfiguration> configurations)
        {
            VerifyAccess();

            foreach (var c in configurations)
            {
                // Frozen before the commands are built so the configurations cannot change under
                // the queued work.
                c.Freeze();
            }

            Log.Default.Trace(Engine.TestSetId, $"{nameof(BinaryOutput)}.{nameof(ConfigureOutputsAsync)}: {{0}} configurations", configurations.Count);

            // Entries without a Name produce no command; Name is the only setting sent.
            var commands = configurations.Where(x => x.Name != null).Select(x =>
            {
                // The name is passed through SC.SecureString with a limit of 100 before it goes
                // into the command.
                return SC.Format("out:bin({0}:{1}:{2}):name({3})",
                                 x.BinaryOutput.ModuleIndex,
                                 x.BinaryOutput.GroupIndex,
                                 x.BinaryOutput.OutputIndex,
                                 SC.SecureString(x.Name, 100));
            }).ToArray();

            return Engine.EnqueueTask<object>(c => c.Exec(commands));
        }

        /// <summary>
        /// Sets the states of the specified binary outputs.
        /// </summary>
        /// <param name="binaryOutputs">The binary outputs.</param>
        /// <param name="isClosed">if set to <c>true</c> the specified binary outputs are to be closed, otherwise they are to be opened.</param>
        public void SetOutputs(IReadOnlyList<IBinaryOutput> binaryOutputs, bool isClosed)
        {
            VerifyAccess();

            // An empty list adds no command to the queue.
            if (!binaryOutputs.Any()) return;

            // Only queued here; nothing reaches the device until ExecuteAsync runs the queue.
            commandExecution.AddCommand(new BinaryOutputSetCommand(binaryOutputs, isClosed));
        }

        /// <summary>
        /// Sets the binary outputs states.
        /// </summary>
        /// <param name="binaryOutputsState">State of the binary outputs.</param>
        /// <returns>The task containing execution of the request.</returns>
        public Task SetOutputsStateAsync(IReadOnlyList<BinaryOutputState> binaryOutputsState)
        {
            VerifyAccess();

            if (binaryOutputsState == null)
            {
                throw new ArgumentNullException(nameof(binaryOutputsState));
            }

            Log.Default.Trace(Engine.TestSetId, $"{nameof(BinaryOutputs)}:{nameof(SetOutputsStateAsync)}: {{0}} outputs", binaryOutputsState.Count);

            // Close commands come before open commands. An output listed in both sets ends up
            // open, since its off command runs last.
            var commands = CreateSetOutputsCommands(binaryOutputsState.Where(x => x.IsClosed), true)
                .Concat(CreateSetOutputsCommands(binaryOutputsState.Where(x => !x.IsClosed), false)).ToArray();

            if (commands.Any())
            {
                return Engine.EnqueueTask(client => client.Exec(commands));
            }

            // With nothing to send, a completed task is returned and the engine is not used.
            return Task.FromResult<object>(null);
        }

        /// <summary>
        /// Creates the commands for setting states of the binary outputs.
        /// </summary>
        /// <param name="states">The list of binary output states.</param>
        /// <param name="setOn">if set to <c>true</c> specified outputs are to be closed.</param>
        /// <returns>The commands.</returns>
        private static IReadOnlyList<string> CreateSetOutputsCommands(IEnumerable<BinaryOutputState> states, bool setOn)
        {
            // Distinct stops an output listed twice from appearing twice in the same module
            // command.
            return states.Select(x => x.BinaryOutput).Distinct()
                .Cast<BinaryOutput>().ToArray()
                .GroupBy(b => b.ModuleIndex)
                .Select(g =>
                {
                    return SC.Format(
                        "out:bin({0}):{1}({2})",
                        g.Key,
                        setOn ? "on" : "off",
                        string.Join(",", g.Select(b => b.BitmaskIndex + 1)));
                }).ToArray();
        }

        /// <summary>
        /// Gets the state of the specified binary outputs.
        /// </summary>
        /// <param name="binaryOutputs">The binary outputs.</param>
        /// <returns>The task with the result containing the states of the binary outputs.</returns>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="binaryOutputs"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException">Thrown when <paramref name="binaryOutputs"/> is empty.</exception>
        public Task<IReadOnlyList<BinaryOutputState>> GetOutputsStateAsync(IReadOnlyList<IBinaryOutput> binaryOutputs)
        {
            VerifyAccess();

            if (binaryOutputs == null)
            {
                throw new ArgumentNullException(nameof(binaryOutputs));
            }

            Log.Default.Trace(Engine.TestSetId, $"{nameof(BinaryOutputs)}:{nameof(GetOutputsStateAsync)}: {{0}} outputs", binaryOutputs.Count);

            // Throws if an element is not this library's BinaryOutput.
            BinaryOutput[] binOutputs = binaryOutputs.Cast<BinaryOutput>().ToArray();
            if (!binOutputs.Any())
            {
                throw new ArgumentException($"The {nameof(binaryOutputs)} collection must not be empty.");
            }

            return binaryOutputEngineCommands.QueueGetStateBinaryOutputsAsync(binOutputs);
        }

        /// <summary>
        /// Executes the operation queue stored in the <see cref="TestSetControl.BusinessInfrastructure.Internal.SequenceFunction.CommandExecution"/>.
        /// </summary>
        /// <returns>The task.</returns>
        public Task ExecuteAsync()
        {
            VerifyAccess();
            return commandExecution.ExecuteAsync();
        }

        /// <summary>
        /// Going offline drops the lock list locally without unlocking on the device.
        /// </summary>
        protected override void OnOffline(EventArgs e)
        {
            Interlocked.Exchange(ref lockedBinaryOutputs, Array.Empty<BinaryOutput>());
            base.OnOffline(e);
        }
    }
}
