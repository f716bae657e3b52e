/*
 * Runs circuit breaker simulations on the test set and turns their reported contact states into
 * events. StartAsync freezes the given instances, asks the hardware for its maximum simulation
 * count once and caches it, queues the configuration commands, and then publishes the list as the
 * configured set. The position of each instance in that list is its cb index for reset, free, trip
 * and close commands, and also for contact reports. The event buffer reports contacts as a
 * per-index bit mask. Bits 0–2 go to the CB52A outputs and bits 3–5 to the CB52B outputs, and each
 * report is compared with the last mask for that index. StopAsync and going offline clear the
 * configured list.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.CircuitBreakerSimulationFunction
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using Velteto.TestSetControl.BusinessInfrastructure.Internal.SequenceFunction;
    using Velteto.TestSetControl.Core;
    using Velteto.TestSetControl.Foundation;

    internal class CircuitBreakerSimulation : TestSetFunctionality, ICircuitBreakerSimulation, INotifyPropertyChanged
    {
        /// <summary>
        /// Last mask reported for each simulation index. It is cleared in StartAsync and OnOffline,
        /// so the first report after either is compared against 0.
        /// </summary>
        private readonly Dictionary<int, uint> circuitBreakerContactChangedDictonary = new Dictionary<int, uint>();
        /// <summary>
        /// Guards only the swap of the configuredSimulations reference; the stored array is
        /// replaced as a whole, never changed in place.
        /// </summary>
        private readonly object configuredSimulationsLock = new object();

        private readonly CircuitBreakerSimulationCommands circuitBreakerSimulatonCommands;

        private IReadOnlyList<CircuitBreakerSimulationInstance> configuredSimulations;

        /// <summary>
        /// Gates ResetInitialStatesAsync and FreeCircuitBreakerSimulationsAsync; it is set only
        /// after the config commands finish and cleared only after the stop command finishes.
        /// </summary>
        private volatile bool isRunning;

        public CircuitBreakerSimulation(IEngine engine, EventBuffer eventBuffer, CommandExecution commandExecution)
            : base(engine)
        {
            this.circuitBreakerSimulatonCommands = new CircuitBreakerSimulationCommands(engine, commandExecution);
            this.configuredSimulations = Array.Empty<CircuitBreakerSimulationInstance>();

            // Hooks the contact callback into the event buffer, so contact masks reach this
            // instance from construction on.
            eventBuffer.CircuitBreakerContactChanges = this.CircuitBreakerContactChanges;
        }

        /// <summary>
        /// Null until first queried from the hardware and then cached for the lifetime of the
        /// instance; OnOffline leaves it set.
        /// </summary>
        public int? MaxSimulations { get; private set; }

        public IReadOnlyList<CircuitBreakerSimulationInstance> ConfiguredSimulations
        {
            get
            {
                lock (this.configuredSimulationsLock)
                {
                    return this.configuredSimulations;
                }
            }
        }

        public event EventHandler<CircuitBreakerContactsChangedEventArgs> CircuitBreakerContactsChanged;

        public async Task StartAsync(IReadOnlyList<CircuitBreakerSimulationInstance> circuitBreakerSimulations)
        {
            this.VerifyAccess();

            foreach (var synchrocheckConfiguration in circuitBreakerSimulations)
            {
                synchrocheckConfiguration.Freeze();
            }

            this.circuitBreakerContactChangedDictonary.Clear();

            if (!this.MaxSimulations.HasValue)
            {
                var number = await this.circuitBreakerSimulatonCommands.QueueMaxNumberOfSimulationsAsync().ConfigureAwait(false);
                this.MaxSimulations = number;
            }

            // The limit is checked before any config command is queued. For example, with a
            // maximum of 4 and 5 instances, this throws with a hardware error code and the
            // previous configuration stays published.
            if (circuitBreakerSimulations.Count > this.MaxSimulations)
            {
                throw new TestSetException(string.Format(CultureInfo.InvariantCulture, "More than {0} cb simulations are not supported", this.MaxSimulations), null, EngineErrorCode.Hardware);
            }

            var newConfig = await this.circuitBreakerSimulatonCommands.QueueConfigCommandsAsync(circuitBreakerSimulations, this.MaxSimulations.Value).ConfigureAwait(false);
            Log.Default.Trace(this.Engine.TestSetId, "CircuitBreakerSimulation:StartAsync - new config: {0}", newConfig);

            lock (this.configuredSimulationsLock)
            {
                // The caller's list is copied, so later changes to that list cannot shift the cb
                // indices used by commands and contact reports.
                this.configuredSimulations = circuitBreakerSimulations.ToArray();
            }

            // If QueueConfigCommandsAsync throws, this line is not reached, and isRunning keeps
            // its previous value.
            this.isRunning = true;
        }

        public async Task StopAsync()
        {
            Log.Default.Trace(this.Engine.TestSetId, "CircuitBreakerSimulation:StopAsync");

            // The list is cleared before the stop command is sent, so contact reports arriving
            // while stopping produce no events.
            lock (this.configuredSimulationsLock)
            {
                this.configuredSimulations = Array.Empty<CircuitBreakerSimulationInstance>();
            }

            if (!this.MaxSimulations.HasValue)
            {
                var number = await this.circuitBreakerSimulatonCommands.QueueMaxNumberOfSimulationsAsync().ConfigureAwait(false);
                this.MaxSimulations = number;
            }

            await this.circuitBreakerSimulatonCommands.QueueStopCommandAsync(this.MaxSimulations.Value).ConfigureAwait(false);
            this.isRunning = false;
        }

        public async Task ResetInitialStatesAsync(IReadOnlyList<CircuitBreakerInitialState> initialBreakerStates)
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, "CircuitBreakerSimulation:ResetInitialStateAsync.IsRunning: " + this.isRunning);
            // When nothing is running, the call returns without sending commands or raising an
            // error.
            if (this.isRunning)
            {
                await this.circuitBreakerSimulatonCommands.QueueResetInitialStatesCommandAsync(initialBreakerStates, this.ConfiguredSimulations).ConfigureAwait(false);
            }
        }

        public async Task FreeCircuitBreakerSimulationsAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, "CircuitBreakerSimulation:FreeCircuitBreakerSimulationsAsync.IsRunning: " + this.isRunning);
            if (this.isRunning)
            {
                // Sends one "cb(n):free" per configured instance, where n is its position in the
                // configured list.
                await this.Engine.EnqueueTask(
                    client => client.Exec(
                        this.ConfiguredSimulations.Select(x => SC.Format("cb({0}):free", this.ConfiguredSimulations.IndexOf(x))).ToList())).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The open command is queued without awaiting and regardless of isRunning; the configured
        /// list supplies the cb index.
        /// </summary>
        public void SendTrip(CircuitBreakerSimulationInstance circuitBreakerSimulationInstance, BreakerPhaseType breakerPhaseType)
        {
            circuitBreakerSimulationInstance.Freeze();
            this.circuitBreakerSimulatonCommands.QueueOpenCommand(circuitBreakerSimulationInstance, breakerPhaseType, this.ConfiguredSimulations);
        }

        public void SendClose(CircuitBreakerSimulationInstance circuitBreakerSimulationInstance, BreakerPhaseType breakerPhaseType)
        {
            circuitBreakerSimulationInstance.Freeze();
            this.circuitBreakerSimulatonCommands.QueueCloseCommand(circuitBreakerSimulationInstance, breakerPhaseType, this.ConfiguredSimulations);
        }

        public override Task ReleaseAsync()
        {
            return Task.CompletedTask;
        }

        protected override void OnOffline(EventArgs e)
        {
            this.circuitBreakerContactChangedDictonary.Clear();

            lock (this.configuredSimulationsLock)
            {
                this.configuredSimulations = Array.Empty<CircuitBreakerSimulationInstance>();
            }

            base.OnOffline(e);
        }

        /// <summary>
        /// Turns one hardware report into contact events. For example, with index 0, a stored mask
        /// of 0 and statesMask 0b000011 for single-pole A outputs, bits 0 and 1 changed, so the L1
        /// and L2 outputs each get a closed event.
        /// </summary>
        private void CircuitBreakerContactChanges(TimeSpan timestamp, int index, uint statesMask)
        {
            this.VerifyAccess();

            // The first report for an index has no stored mask, so it is compared against 0 and 0
            // is recorded.
            uint oldMask = 0;

            if (this.circuitBreakerContactChangedDictonary.ContainsKey(index))
            {
                oldMask = this.circuitBreakerContactChangedDictonary[index];
            }
            else
            {
                this.circuitBreakerContactChangedDictonary.Add(index, oldMask);
            }

            var circuitBreakerContactEvents = new List<ICircuitBreakerContactEvent>();

            // Indices outside the configured list raise no events, but their mask is still stored
            // below.
            if (index < this.ConfiguredSimulations.Count)
            {
                circuitBreakerContactEvents.AddRange(this.GetCircuitBreakerContactEvents(this.ConfiguredSimulations[index].CB52AOutputs, timestamp, oldMask, statesMask, 0, 2));
                circuitBreakerContactEvents.AddRange(this.GetCircuitBreakerContactEvents(this.ConfiguredSimulations[index].CB52BOutputs, timestamp, oldMask, statesMask, 3, 5));
            }

            if (circuitBreakerContactEvents.Count > 0)
            {
                this.OnCircuitBreakerContactsChanged(new CircuitBreakerContactsChangedEventArgs(circuitBreakerContactEvents));
            }

            // The mask is stored after the event is raised, so the next report is compared with
            // this one.
            this.circuitBreakerContactChangedDictonary[index] = statesMask;
        }

        /// <summary>
        /// Handles the bits startBit..endBit of one output group, either as a whole through its
        /// three-pole outputs or bit by bit through its phase outputs.
        /// </summary>
        private IReadOnlyList<ICircuitBreakerContactEvent> GetCircuitBreakerContactEvents(CircuitBreakerBinaryOutputs circuitBreakerBinaryOutputs, TimeSpan timeStamp, uint oldMask, uint newMask, int startBit, int endBit)
        {
            var circuitBreakerContactEvents = new List<ICircuitBreakerContactEvent>();

            // If three-pole outputs exist and the group state flips, every three-pole output gets
            // one event and no single-pole events are made for this report. A change that does not
            // flip the group state falls through to the per-bit loop.
            if (
                circuitBreakerBinaryOutputs.ThreePoleOutputs.Any() && ChangedFromHighToLow(oldMask, newMask, startBit, endBit, circuitBreakerBinaryOutputs.Routing == BinaryOutputRouting.And))
            {
                foreach (var threePoleOutput in circuitBreakerBinaryOutputs.ThreePoleOutputs)
                {
                    circuitBreakerContactEvents.Add(this.GetCircuitBreakerContactEvent(timeStamp, threePoleOutput, false));
                }
            }
            else if (circuitBreakerBinaryOutputs.ThreePoleOutputs.Any() && ChangedFromLowToHigh(oldMask, newMask, startBit, endBit, circuitBreakerBinaryOutputs.Routing == BinaryOutputRouting.And))
            {
                foreach (var threePoleOutput in circuitBreakerBinaryOutputs.ThreePoleOutputs)
                {
                    circuitBreakerContactEvents.Add(this.GetCircuitBreakerContactEvent(timeStamp, threePoleOutput, true));
                }
            }
            else
            {
                // Only bits whose value differs between the old and new mask yield events. i % 3
                // maps bits 0 and 3 to L1, 1 and 4 to L2, and 2 and 5 to L3.
                for (var i = startBit; i < endBit + 1; i++)
                {
                    if (((oldMask & (1 << i)) != (newMask & (1 << i))))
                    {
                        var isClosed = (newMask & (1 << i)) != 0;

                        foreach (var singlePoleOutput in GetSinglePoleBinaryOutputs(circuitBreakerBinaryOutputs, i % 3))
                        {
                            circuitBreakerContactEvents.Add(this.GetCircuitBreakerContactEvent(timeStamp, singlePoleOutput, isClosed));
                        }
                    }
                }
            }

            return circuitBreakerContactEvents;
        }

        private CircuitBreakerContactEvent GetCircuitBreakerContactEvent(TimeSpan timeStamp, IBinaryOutput circuitBreakerOutput, bool isClosed)
        {
            var circuitBreakerContactEvent = new CircuitBreakerContactEvent(circuitBreakerOutput, timeStamp, isClosed);
            Log.Default.Trace(this.Engine.TestSetId, "CircuitBreakerSimulation:OnCircuitBreakerContactsChanged: {0}: {1} at {2}", circuitBreakerContactEvent.CircuitBreakerContact, circuitBreakerContactEvent.IsClosed, circuitBreakerContactEvent.Timestamp);

            return circuitBreakerContactEvent;
        }

        /// <summary>
        /// Expects a phase number from 0 to 2; any other value throws.
        /// </summary>
        private static IReadOnlyList<IBinaryOutput> GetSinglePoleBinaryOutputs(CircuitBreakerBinaryOutputs binaryOutputs, int bit)
        {
            switch (bit)
            {
                case 0: return binaryOutputs.PhaseL1Outputs;
                case 1: return binaryOutputs.PhaseL2Outputs;
                case 2: return binaryOutputs.PhaseL3Outputs;
            }

            throw new InvalidOperationException("wrong bit");
        }

        private static bool ChangedFromLowToHigh(uint oldMask, uint newMask, int startBit, int endBit, bool isAndRouting)
        {
            return !IsHigh(oldMask, startBit, endBit, isAndRouting) && IsHigh(newMask, startBit, endBit, isAndRouting);
        }

        private static bool ChangedFromHighToLow(uint oldMask, uint newMask, int startBit, int endBit, bool isAndRouting)
        {
            return IsHigh(oldMask, startBit, endBit, isAndRouting) && !IsHigh(newMask, startBit, endBit, isAndRouting);
        }

        /// <summary>
        /// With And routing, the range is high only if every bit in it is set; otherwise any set
        /// bit makes it high. For example, mask 0b011 over bits 0–2 is low with And routing and
        /// high without it. An empty range returns isAndRouting.
        /// </summary>
        internal static bool IsHigh(uint mask, int startBit, int endBit, bool isAndRouting)
        {
            for (var i = startBit; i <= endBit; i++)
            {
                if ((mask & (1 << i)) != 0)
                {
                    if (!isAndRouting)
                    {
                        return true;
                    }
                }
                else
                {
                    if (isAndRouting)
                    {
                        return false;
                    }
                }
            }

            return isAndRouting;
        }

        private void OnCircuitBreakerContactsChanged(CircuitBreakerContactsChangedEventArgs e)
        {
            Log.Default.Trace(this.Engine.TestSetId, "BinaryOutputs:OnCircuitBreakerContactsChanged");

            // When no handler is subscribed, the event is not raised and the call does nothing.
            this.CircuitBreakerContactsChanged?.Invoke(this, e);
        }
    }
}
