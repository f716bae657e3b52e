/*
 * Exposes binary input handling for one engine. It lists, configures and reads inputs through
 * BinaryInputEngineCommands, and holds a set of inputs by locking the event buffer and the inputs'
 * resources. The event buffer calls BinaryInputsChanges with a mask per module; the mask is
 * stored, compared with the previous one, and turned into BinaryInputsChanged events for held
 * inputs. GetTrackedInputsState answers from the stored masks without querying the engine. Stored
 * masks are cleared when inputs are listed or when the buffer's IsObserving property changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Velteto.TestSetControl.BusinessInfrastructure.Internal.EngineCommands;
using Velteto.TestSetControl.Core;
using Velteto.TestSetControl.Foundation;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.BinaryInputsFunction
{
    internal class BinaryInputs : TestSetFunctionality, IBinaryInputs
    {
        private readonly EventBuffer eventBuffer;
        private readonly BinaryInputEngineCommands binaryInputEngineCommands;
        private readonly ResourceEngineCommands resourceEngineCommands;
        /// <summary>
        /// Maps module index to the last mask reported for it. It is empty until the first report
        /// after each clear.
        /// </summary>
        private readonly Dictionary<int, uint> binaryInputChangedDictionary = new Dictionary<int, uint>();
        /// <summary>
        /// Replaced as a whole array through Interlocked.Exchange rather than modified in place, so
        /// code enumerating an earlier array is unaffected.
        /// </summary>
        private IReadOnlyList<BinaryInput> lockedBinaryInputs;

        public BinaryInputs(IEngine engine, ResourceEngineCommands resourceEngineCommands, EventBuffer eventBuffer)
            : base(engine)
        {
            this.resourceEngineCommands = resourceEngineCommands;
            this.eventBuffer = eventBuffer;
            this.binaryInputEngineCommands = new BinaryInputEngineCommands(engine);
            this.lockedBinaryInputs = Array.Empty<BinaryInput>();

            // Hook up events.
            eventBuffer.BinaryInputChanges = BinaryInputsChanges;
            eventBuffer.PropertyChanged += this.EventBufferPropertyChanged;
        }

        public IEventBuffer EventBuffer => this.eventBuffer;

        /// <summary>
        /// Returns a copy, so callers cannot see later swaps of the held array.
        /// </summary>
        public IReadOnlyList<IBinaryInput> LockedBinaryInputs => this.lockedBinaryInputs.ToArray();

        public event EventHandler<BinaryInputsChangedEventArgs> BinaryInputsChanged;

        public async Task RequestAsync(IReadOnlyList<IBinaryInput> binaryInputs, bool lockEventBuffer = true)
        {
            this.VerifyAccess();
            // Discovery hands out one cached object per input, so Except drops inputs that are
            // already held and they are not locked twice. Items that are not BinaryInput fail the
            // cast.
            BinaryInput[] newInputs = binaryInputs.Except(this.lockedBinaryInputs).Cast<BinaryInput>().ToArray();
            Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:RequestAsync: {0} binary inputs", newInputs.Length);

            // Get the required resources.
            Resource[] resources = newInputs.Select(b => b.Resource).ToArray();

            // Lock the engine event buffer.
            if (lockEventBuffer)
            {
                // The buffer is requested before the resources are locked. The held list is
                // extended only after both calls succeed, so if either fails, lockedBinaryInputs
                // stays as it was.
                await this.eventBuffer.RequestAsync().ConfigureAwait(false);
            }

            // Lock the required resources.
            await this.resourceEngineCommands.LockResourcesAsync(this, resources).ConfigureAwait(false);

            // Update the locked binary inputs.
            Interlocked.Exchange(ref this.lockedBinaryInputs, this.lockedBinaryInputs.Concat(newInputs).ToArray());
        }

        public override async Task ReleaseAsync()
        {
            this.VerifyAccess();
            Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:ReleaseAsync");

            // Get the required resources.
            Resource[] resources = this.lockedBinaryInputs.Select(b => b.Resource).ToArray();

            // With nothing held, neither the event buffer nor any resource is released. Otherwise
            // the held list is emptied before the two release calls.
            if (!resources.Any())
            {
                return;
            }

            // Update the lockedBinaryInputs.
            Interlocked.Exchange(ref this.lockedBinaryInputs, Array.Empty<BinaryInput>());

            // Unlock the engine event buffer.
            await this.eventBuffer.ReleaseAsync().ConfigureAwait(false);

            // Unlock the required resources.
            await this.resourceEngineCommands.UnlockResourcesAsync(this, resources).ConfigureAwait(false);
        }

        public Task<IReadOnlyList<IBinaryInput>> GetAvailableInputsAsync(bool virtualInputs = false, bool lockedInputsToo = false)
        {
            this.VerifyAccess();
            Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:GetAvailableInputsAsync");
            // Clearing the stored masks means GetTrackedInputsState returns an empty list until
            // new reports arrive.
            this.binaryInputChangedDictionary.Clear();

            return this.binaryInputEngineCommands.QueueGetAvailableBinaryInputsAsync(virtualInputs, lockedInputsToo);
        }

        public Task ConfigureInputsAsync(IReadOnlyList<BinaryInputConfiguration> configurations)
        {
            this.VerifyAccess();

            foreach (BinaryInputConfiguration configuration in configurations)
            {
                configuration.Freeze(); // We want to be sure that the configurations won't change since we need them for to send them.
            }

            Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:ConfigureInputsAsync: {0} configurations", configurations.Count);

            return this.binaryInputEngineCommands.QueueConfigureInputsAsync(configurations);
        }

        public Task<IReadOnlyList<BinaryInputConfiguration>> GetInputConfigurationsAsync(IReadOnlyList<IBinaryInput> binaryInputs)
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:GetInputConfigurationsAsync: {0} configurations", binaryInputs.Count);

            return this.binaryInputEngineCommands.QueueGetInputConfigurationsAsync(binaryInputs);
        }

        public Task<IReadOnlyList<IBinaryInputState>> GetInputsStateAsync(IReadOnlyList<IBinaryInput> binaryInputs)
        {
            this.VerifyAccess();

            if (binaryInputs == null)
            {
                throw new ArgumentNullException(nameof(binaryInputs));
            }

            IBinaryInput[] inputs = binaryInputs.ToArray();

            // An empty list is rejected before anything is queued.
            if (!inputs.Any())
            {
                throw new ArgumentException("The binaryInputs collection must not be empty.");
            }

            Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:GetInputsStateAsync: {0} inputs", inputs.Length);

            return this.binaryInputEngineCommands.QueueGetInputsStateAsync(inputs);
        }

        public IReadOnlyList<IBinaryInputState> GetTrackedInputsState()
        {
            // With no stored masks the result is empty, even while inputs are held.
            if (!this.binaryInputChangedDictionary.Any())
            {
                Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:GetTrackedInputsState: binaryInputChangedDictionary is empty.");

                return Array.Empty<IBinaryInputState>();
            }

            return this.lockedBinaryInputs.Select(x =>
                                                  {
                                                      // A held input whose module has not yet reported a
                                                      // mask is treated as open.
                                                      this.binaryInputChangedDictionary.TryGetValue(x.ModuleIndex, out uint moduleMask);
                                                      // Tests the input's bit in its module's mask. For
                                                      // example, a mask of 4 marks bitmask index 2 as
                                                      // closed.
                                                      bool isClosed = (moduleMask & (1 << x.BitmaskIndex)) != 0;

                                                      return new BinaryInputState(x, isClosed);
                                                  }).ToArray<IBinaryInputState>();
        }

        /// <summary>
        /// Stores the new mask for the module, then compares each of its low 24 bits with the
        /// previous mask. The first report for a module is compared with 0, so only its closed bits
        /// count as changes.
        /// </summary>
        private void BinaryInputsChanges(TimeSpan timestamp, int moduleIndex, uint binaryInputsMask)
        {
            this.VerifyAccess();
            uint oldMask = 0;

            if (this.binaryInputChangedDictionary.ContainsKey(moduleIndex))
            {
                // Save old mask.
                oldMask = this.binaryInputChangedDictionary[moduleIndex];

                // Update new mask.
                this.binaryInputChangedDictionary[moduleIndex] = binaryInputsMask;
            }
            else
            {
                // The event is new. Add it.
                this.binaryInputChangedDictionary.Add(moduleIndex, binaryInputsMask);
            }

            // Prepare the event args.
            List<IBinaryInputEvent> events = new List<IBinaryInputEvent>();

            // Only bits 0 to 23 are examined. A zero timestamp reports every held input in the
            // module, whether or not its bit changed.
            for (int i = 0; i < 24; i++)
            {
                // Inputs will be in sequential order from 0. Index starts from 1.
                if (timestamp == TimeSpan.Zero || (oldMask & (1 << i)) != (binaryInputsMask & (1 << i)))
                {
                    // Only held inputs produce events. SingleOrDefault throws if two held inputs
                    // share a module and a bitmask index.
                    BinaryInput input = this.lockedBinaryInputs.SingleOrDefault(x => x.ModuleIndex == moduleIndex && x.BitmaskIndex == i);

                    if (input != null)
                    {
                        bool isClosed = (binaryInputsMask & (1 << i)) != 0;
                        BinaryInputEvent inputEvent = new BinaryInputEvent(input, timestamp, isClosed);
                        events.Add(inputEvent);
                    }
                }
            }

            // No event is raised when no held input changed.
            if (events.Count > 0)
            {
                this.OnBinaryInputsChanged(new BinaryInputsChangedEventArgs(events));
            }
        }

        private void OnBinaryInputsChanged(BinaryInputsChangedEventArgs e)
        {
            // The trace text is built only when tracing is enabled.
            if (Log.Default.IsTraceEnabled())
            {
                Log.Default.Trace(this.Engine.TestSetId, "BinaryInputs:OnBinaryInputsChanged: " + string.Join("; ", e.BinaryInputEvents.Select(x => $"{x.BinaryInput.ModuleIndex}:{x.BinaryInput.GroupIndex}:{x.BinaryInput.InputIndex} {x.IsClosed} at {x.Timestamp}")));
            }

            // Subscribers run synchronously on the thread that delivered the mask report.
            this.BinaryInputsChanged?.Invoke(this, e);
        }

        protected override void OnOffline(EventArgs e)
        {
            // Empties the held list without calling ReleaseAsync, so no release calls are made for
            // the buffer or the resources.
            Interlocked.Exchange(ref this.lockedBinaryInputs, Array.Empty<BinaryInput>());

            base.OnOffline(e);
        }

        private void EventBufferPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing the stored masks means that the next report for each module is compared
            // with 0 rather than with a mask from before the change.
            if (e.PropertyName == nameof(IEventBuffer.IsObserving))
            {
                this.binaryInputChangedDictionary.Clear();
            }
        }
    }
}
