/*
 * Runs the analog outputs function of one test set: it claims and frees the engine resource,
 * checks and routes amplifier configurations, keeps lookup tables of output tuples, queues output
 * commands, and tracks overload, temperature and safety status. ConfigureAsync checks its input,
 * routes the amplifiers, sets up sampled values and stores the combined list.
 * UpdateVoltagesAndCurrents then rebuilds the voltage and current tuple tables from that list.
 * ApplyRangesAsync, GetVoltageTuple, GetCurrentTuple, the overload updates and the sequence-cancel
 * commands all read those tables. A status poll, active only between RequestAsync and ReleaseAsync
 * or ClearState, feeds UpdateOverload, which compares bit masks and raises OverloadStatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction
{
    using EngineCommands;
    using SequenceFunction;

    using Foundation;

    using global::Velteto.TestSetControl.BusinessInfrastructure;

    using IEngine = Internal.IEngine;
    using IEngineClient = Core.IEngineClient;
    using Resource = Internal.Resource;
    using ResourceGroup = Core.ResourceGroup;
    using SignalType = Core.SignalType;
    using TestSetType = Core.TestSetType;

    using Commands;

    internal class AnalogOutputs : TestSetFunctionality, IAnalogOutputs, IAnalogOutputsInfoProvider
    {
        private readonly ITestSet testSet;
        private readonly EventBuffer eventBuffer;
        private readonly IStatusPollingService statusPollingService;
        private readonly PollingTask pollingTask;

        private readonly ResourceEngineCommands resourceEngineCommands;
        private readonly AmplifierConfigurationCommands amplifierCommands;
        private readonly SampledValuesCommands sampledValuesCommands;

        /// <summary>
        /// Set last in RequestAsync and cleared in ClearState. It makes repeated Request and
        /// Release calls no-ops, and GetSequenceCancelCommands returns nothing while it is false.
        /// Being volatile means each read sees the latest write from any thread.
        /// </summary>
        private volatile bool resourceRequested;
        private bool overTemperatureError;
        private bool safetySwitchOffBecauseOfDisarm;
        private bool safetySwitchOffBecauseOfEmergencyOff;

        /// <summary>
        /// Never changed in place: ConfigureAsync and ClearState swap in a whole new array with
        /// Interlocked.Exchange. It stays empty until the first successful ConfigureAsync.
        /// </summary>
        private IReadOnlyList<IAmplifierConfiguration> amplifierConfigs = Array.Empty<IAmplifierConfiguration>();

        // WiringImage device port to triple
        private readonly Dictionary<int, AnalogOutputTuple> voltageTuples = new Dictionary<int, AnalogOutputTuple>();
        /// <summary>
        /// Each table is locked on itself when read or rebuilt. GetSequenceCancelCommands takes the
        /// voltage lock first and the current lock inside it, so nested locking should keep that
        /// order.
        /// </summary>
        private readonly Dictionary<int, AnalogOutputTuple> currentTuples = new Dictionary<int, AnalogOutputTuple>();

        /// <summary>
        /// -1 marks the status as unknown. UpdateOverloadCore then reports every channel as
        /// changed, so the first poll after a reset raises OverloadStatusChanged for all channels,
        /// not just those whose bit flipped.
        /// </summary>
        private int voltageOverloadMask = -1;
        private int currentOverloadMask = -1;

        public AnalogOutputs(
            IEngine engine,
            ITestSet testSet,
            ResourceEngineCommands resourceEngineCommands,
            EventBuffer eventBuffer,
            Sequence sequence,
            CommandExecution commandExecution,
            IStatusPollingService statusPollingService)
            : base(engine)
        {
            this.testSet = testSet;
            this.resourceEngineCommands = resourceEngineCommands;
            this.eventBuffer = eventBuffer;
            this.CommandExecution = commandExecution;
            this.statusPollingService = statusPollingService;

            // The four queries come back in this order, and PollingTaskExecuted reads them by
            // index. Index 0 is the voltage overload mask, index 1 the current overload mask, and
            // indexes 2 and 3 the two temperature limits. The task is registered once here;
            // RequestAsync switches IsEnabled on, and ReleaseAsync and ClearState switch it off.
            this.pollingTask = new PollingTask(this.PollingTaskExecuted, new[] { "sys:status?(2)", "sys:status?(3)", "sys:status?(4)", "sys:status?(5)" }, 1);
            statusPollingService.RegisterTask(this.pollingTask);

            this.amplifierCommands = new AmplifierConfigurationCommands(engine);
            this.sampledValuesCommands = new SampledValuesCommands(engine);

            // The event buffer reports output changes through this callback, which raises
            // OutputValueChanged with the time stamp.
            this.eventBuffer.AnalogOutputChanges = this.AnalogOutputChanges;

            sequence.ExecutionStarting += this.SequenceExecutionStarting;
            // When a sequence is cancelled, it asks for commands that zero every configured
            // channel and switch the outputs on.
            sequence.AnalogOutputsCommandForSequenceCancelAsync = this.GetSequenceCancelCommands;
        }

        public event EventHandler<OutputValueChangedEventArgs> OutputValueChanged;

        public event EventHandler<OverloadStatusChangedEventArgs> OverloadStatusChanged;

        internal CommandExecution CommandExecution { get; }

        public IEventBuffer EventBuffer => this.eventBuffer;

        public IReadOnlyList<IAmplifierConfiguration> AmplifierConfigurations => this.amplifierConfigs;

        public bool OverTemperatureError
        {
            get => this.overTemperatureError;
            private set => this.SetProperty(ref this.overTemperatureError, value);
        }

        public bool SafetySwitchOffBecauseOfDisarm
        {
            get => this.safetySwitchOffBecauseOfDisarm;
            private set => this.SetProperty(ref this.safetySwitchOffBecauseOfDisarm, value);
        }

        public bool SafetySwitchOffBecauseOfEmergencyOff
        {
            get => this.safetySwitchOffBecauseOfEmergencyOff;
            private set => this.SetProperty(ref this.safetySwitchOffBecauseOfEmergencyOff, value);
        }

        public async Task RequestAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, "AnalogOutputs:RequestAsync");
            if (this.resourceRequested)
            {
                return;
            }

            // Order matters: the event buffer first, then the resource lock, then polling with one
            // poll run at once so status is fresh. The flag is set last, so if any step throws it
            // stays false and a later call tries again.
            await this.eventBuffer.RequestAsync().ConfigureAwait(false);
            await this.resourceEngineCommands.LockResourcesAsync(this, new Resource(ResourceGroup.AnalogOutputs, 1))
                .ConfigureAwait(false);

            this.pollingTask.IsEnabled = true;
            await this.statusPollingService.ExecuteNowAsync().ConfigureAwait(false);

            this.resourceRequested = true;
        }

        public override async Task ReleaseAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, "AnalogOutputs:ReleaseAsync");
            if (!this.resourceRequested)
            {
                return;
            }

            // Polling stops before teardown, so no poll result is handled while the configuration
            // is being cleared and the resource released.
            this.pollingTask.IsEnabled = false;

            await this.eventBuffer.ReleaseAsync().ConfigureAwait(false);
            await this.amplifierCommands.QueueClearConfigurationAsync().ConfigureAwait(false);

            await this.resourceEngineCommands.UnlockResourcesAsync(this, new Resource(ResourceGroup.AnalogOutputs, 1))
                .ConfigureAwait(false);

            // ClearState empties the configuration list and both tuple tables, so tuple lookups
            // throw until the next ConfigureAsync.
            this.ClearState();
        }

        public async Task<IAnalogOutputConfigurations> GetAvailableConfigurationsAsync()
        {
            this.VerifyAccess();

            Log.Default.Trace(this.Engine.TestSetId, "AnalogOutputs:GetAvailableConfigurationsAsync");
            var (intelligentConfigs, llxConfigs) = await this.amplifierCommands.GetConfigurationListAsync()
                .ConfigureAwait(false);
            // A test set whose options are null counts as having no LLO2 option, which leaves the
            // shorter custom list.
            var customBuiltConfigs = this.GetCustomAmplifierConfigurations(
                this.testSet.TestSetOptions?.HasFlag(TestSetOptions.LLO2) ?? false);

            return new AnalogOutputConfigurations(intelligentConfigs, llxConfigs, customBuiltConfigs);
        }

        public Task ActivateAllAmplifiersAsync()
        {
            this.VerifyAccess();

            // Sends the same commands used on sequence cancel: each configured channel goes to a
            // sine with amplitude 0, then the outputs are switched on. If the resource is not
            // requested, the command list is empty.
            return this.Engine.EnqueueTask(c => c.Exec(this.GetSequenceCancelCommands()));
        }

        /// <summary>
        /// Fixed, per test-set type. The first type gets four entries (amplifier 3 with 1 as the
        /// second argument, the others with 3). The second group of types gets two low-level
        /// outputs, or four when hasLlo2 is true. Every other type gets none.
        /// </summary>
        private IReadOnlyList<ICustomAmplifierConfiguration> GetCustomAmplifierConfigurations(bool hasLlo2)
        {
            switch (this.Engine.TestSetId.TestSetType)
            {
                case TestSetType.Arco400:
                    return new CustomAmplifierConfiguration[4]
                    {
                        new CustomAmplifierConfiguration(1, 3),
                        new CustomAmplifierConfiguration(2, 3),
                        new CustomAmplifierConfiguration(3, 1),
                        new CustomAmplifierConfiguration(5, 3),
                    };
                case TestSetType.Cmc256Plus:
                case TestSetType.Cmc353:
                case TestSetType.Cmc356:
                case TestSetType.Cmc850:
                case TestSetType.Cmc256_6:
                    {
                        var result = new List<CustomAmplifierConfiguration>
                        {
                            new CustomAmplifierConfiguration(LowLevelOutputHelper.ToAmplifierNumber(LowLevelOutput.LL13), 3),
                            new CustomAmplifierConfiguration(LowLevelOutputHelper.ToAmplifierNumber(LowLevelOutput.LL46), 3),
                        };
                        if (hasLlo2)
                        {
                            result.Add(new CustomAmplifierConfiguration(LowLevelOutputHelper.ToAmplifierNumber(LowLevelOutput.LL79), 3));
                            result.Add(new CustomAmplifierConfiguration(LowLevelOutputHelper.ToAmplifierNumber(LowLevelOutput.LL1012), 3));
                        }

                        return result;
                    }
                default:
                    return Array.Empty<ICustomAmplifierConfiguration>();
            }
        }

        public async Task ConfigureAsync(AnalogOutputsConfiguration generalConfiguration, IReadOnlyList<IAmplifierConfiguration> amplifierConfigurations, SampledValuesConfig sampledValuesConfig = null)
        {
            this.VerifyAccess();

            // Null arguments become an empty general configuration and an empty amplifier list, so
            // the method can still run and clear the routing.
            generalConfiguration ??= new AnalogOutputsConfiguration();
            amplifierConfigurations ??= Array.Empty<IAmplifierConfiguration>();

            Log.Default.Trace(this.Engine.TestSetId, "AnalogOutputs:ConfigureAsync: {0} sec., {1} configurations", generalConfiguration.MinimumOverloadDetectionTime, amplifierConfigurations.Count);
            // All checks below run before any engine command, so a rejected argument throws
            // without changing the current routing.
            generalConfiguration.Freeze();

            var intelligentConfigs = amplifierConfigurations.OfType<IntelligentAmplifierConfiguration>().ToArray();
            // Only checked when there is more than one intelligent configuration; a single one is
            // always accepted.
            if (intelligentConfigs.Length > 1 && !intelligentConfigs.First().CanCombine(intelligentConfigs.Skip(1).ToArray()))
            {
                throw new ArgumentException("The passed amplifier configurations cannot be used in combination.");
            }

            var llxconfigs = amplifierConfigurations.OfType<LlxAmplifierConfiguration>().ToArray();

            // LIVE-5225 - Check there are not duplicated llx wiring image index.
            if (llxconfigs.Length != llxconfigs.Select(x => x.WiringImageIndex).Distinct().Count())
            {
                throw new ArgumentException("Multiple configurations with same wiring image index.");
            }

            foreach (var llx in llxconfigs)
            {
                // The index must be at or below -2000: -2000 and -2500 pass, -1999 is rejected.
                if (llx.WiringImageIndex > -2000)
                {
                    throw new ArgumentOutOfRangeException(
                        nameof(amplifierConfigurations),
                        "Wiring image index of LLX device must be less or equal than -2000");
                }

                llx.Freeze();
            }

            var customConfigs = amplifierConfigurations.OfType<CustomAmplifierConfiguration>().ToArray();
            // At most one custom configuration may generate a zero signal, and the loop below
            // allows it only on the Arco400 test-set type.
            if (customConfigs.Count(x => x.IsZeroSignalGenerated) > 1)
            {
                throw new ArgumentException(
                    "The passed amplifier configurations contains multiple configuration with zero signal generation.",
                    nameof(amplifierConfigurations));
            }

            foreach (var custom in customConfigs)
            {
                if (custom.IsZeroSignalGenerated
                    && this.Engine.TestSetId.TestSetType != Core.TestSetType.Arco400)
                {
                    throw new ArgumentException(
                        "The passed amplifier configurations contains a configuration only valid for ARCO 400.",
                        nameof(amplifierConfigurations));
                }

                custom.Freeze();
            }

            // Only data set items mapped from engine generators need virtual generators. A null
            // sampled-values configuration gives an empty array.
            var virtualSampledValueItems = sampledValuesConfig?.Streams
                .SelectMany(x => x.DataSetItems)
                .Where(x => x.SourceType == SampledValuesSourceType.EngineGeneratorMapping)
                .ToArray() ?? Array.Empty<SampledValuesDataSetItem>();

            // Counts distinct source generators per unit. For example, 10 mV items from generators
            // 1, 1 and 2 give 2 distinct + 1 = 3 virtual voltages; with no items the count is
            // still 1.
            var virtualVoltageCount =
                virtualSampledValueItems.Where(x => x.Type == SampledValuesDataSetType.ScaledInt32_10mV)
                    .Select(x => x.SourceVirtualGenerator).Distinct().Count() + 1; // One more for the 0 voltage.

            var virtualCurrentCount =
                virtualSampledValueItems.Where(x => x.Type == SampledValuesDataSetType.ScaledInt32_1mA)
                    .Select(x => x.SourceVirtualGenerator).Distinct().Count() + 1; // One more for the 0 current.

            var virtualGenerators = await this.amplifierCommands.RouteAmplifiersAsync(
                generalConfiguration.MinimumOverloadDetectionTime,
                generalConfiguration.NominalFrequency,
                generalConfiguration.UseCalibrationNominalFrequency,
                intelligentConfigs,
                llxconfigs,
                customConfigs,
                virtualVoltageCount,
                virtualCurrentCount).ConfigureAwait(false);

            var virtualConfigurations =
                await this.sampledValuesCommands.ConfigureAsync(sampledValuesConfig, virtualGenerators)
                    .ConfigureAwait(false);

            // Virtual configurations come first, then intelligent, LLX and custom.
            // UpdateVoltagesAndCurrents numbers tuples per signal type in this exact order, so
            // reordering would change tuple numbers and overload bit positions.
            Interlocked.Exchange(ref this.amplifierConfigs, virtualConfigurations.Concat<IAmplifierConfiguration>(intelligentConfigs)
                .Concat(llxconfigs).Concat(customConfigs).ToArray());

            this.UpdateVoltagesAndCurrents();
            // Resets the overload masks to -1, so the next poll reports every channel of the new
            // layout.
            this.ResetStatus();
        }

        public Task<bool> IsConfigActiveAsync(SampledValuesConfig sampledValuesConfig)
        {
            // A null configuration is checked as SampledValuesConfig.Empty.
            return this.sampledValuesCommands.IsConfigActiveAsync(sampledValuesConfig ?? SampledValuesConfig.Empty);
        }

        public Task ApplyRangesAsync(IReadOnlyList<AnalogOutputRange> ranges)
        {
            // The lookups run when the queued delegate runs, so an unknown wiring image index
            // throws then, not when this method is called. Ranges whose tuple is not backed by a
            // virtual amplifier are skipped.
            return this.Engine.EnqueueTask(c => c.Exec(ranges
                .Where(r => ((AnalogOutputTuple)(r.SignalType == SignalType.Voltage
                    ? this.GetVoltageTuple(r.WiringImageIndex)
                    : this.GetCurrentTuple(r.WiringImageIndex))).AmplifierConfig is VirtualAmplifierConfiguration)
                .Select(r =>
                {
                    var triple = (AnalogOutputTuple)(r.SignalType == SignalType.Voltage
                        ? this.GetVoltageTuple(r.WiringImageIndex)
                        : this.GetCurrentTuple(r.WiringImageIndex));
                    int tripleNumber = triple.TripleNumber;
                    int amplifierNumber = ((VirtualAmplifierConfiguration)triple.AmplifierConfig).AmplifierNumber;
                    // The range is capped at the amplifier maximum and then raised to at least
                    // 5000. Range 100 with maximum 300 gives 5000; range 8000 with maximum 10000
                    // gives 8000.
                    double value = Math.Max(5000.0, Math.Min(r.Range, triple.AmplifierConfig.MaximumOutputValue));
                    // Each range gives three commands: clear the tuple's route, redefine its
                    // virtual amplifier with the clamped value, then route the tuple to that
                    // amplifier again.
                    return new[]
                    {
                        SC.Cmd($"amp:route({SignalTypeHelper.ToCmd(r.SignalType)}({tripleNumber}), clr)"),
                        SC.Cmd($"amp:def({amplifierNumber}, virt, {SignalTypeHelper.ToCmd(r.SignalType)}, {value}, 0, 3000)"),
                        SC.Cmd($"amp:route({SignalTypeHelper.ToCmd(r.SignalType)}({tripleNumber}), {amplifierNumber})"),
                    };
                })
                .SelectMany(x => x).ToArray()));
        }

        public IAnalogOutputTuple GetVoltageTuple(int wiringImageIndex)
        {
            lock (this.voltageTuples)
            {
                // Throws before any ConfigureAsync, after ClearState, or for an index that belongs
                // only to the other signal type.
                if (!this.voltageTuples.TryGetValue(wiringImageIndex, out var triple))
                {
                    throw new InvalidOperationException(this.Engine.TestSetId + "> Could not find voltage tuple with wiring image index: " + wiringImageIndex);
                }

                return triple;
            }
        }

        public IAnalogOutputTuple GetCurrentTuple(int wiringImageIndex)
        {
            lock (this.currentTuples)
            {
                if (!this.currentTuples.TryGetValue(wiringImageIndex, out var triple))
                {
                    throw new InvalidOperationException(this.Engine.TestSetId + "> Could not find current tuple with wiring image index: " + wiringImageIndex);
                }

                return triple;
            }
        }

        private void UpdateVoltagesAndCurrents()
        {
            var triples = new List<AnalogOutputTuple>();
            foreach (var config in this.amplifierConfigs)
            {
                // Tuple numbers are 1-based and counted per signal type in list order.
                // Configurations [voltage, current, voltage] become voltage 1, current 1 and
                // voltage 2.
                var triple = new AnalogOutputTuple(
                    this.CommandExecution,
                    config.SignalType,
                    config.ChannelsCount,
                    config.WiringImageIndex,
                    triples.Count(x => x.SignalType == config.SignalType) + 1,
                    config);
                triples.Add(triple);
            }

            // Tuples are built outside the locks and only swapped in under them, so readers never
            // see a half-built table. A duplicate index within one signal type makes Add throw
            // partway through.
            lock (this.voltageTuples)
            {
                this.voltageTuples.Clear();
                triples.Where(x => x.SignalType == SignalType.Voltage).ToList().ForEach(x => this.voltageTuples.Add(x.WiringImageIndex, x));
            }

            lock (this.currentTuples)
            {
                this.currentTuples.Clear();
                triples.Where(x => x.SignalType == SignalType.Current).ToList().ForEach(x => this.currentTuples.Add(x.WiringImageIndex, x));
            }
        }

        public void SetPhaseMode(PhaseMode phaseMode, IChannel referenceChannel)
        {
            // A reference channel that is not a Channel becomes null through the as cast.
            this.CommandExecution.AddCommand(new AnalogOutputPhaseModeChangeCommand { PhaseMode = phaseMode, ReferenceChannel = referenceChannel as Channel });
        }

        public void LoadAndExecuteStepValues()
        {
            // Uses the command's default step mode; ExecuteStepValues differs only by setting
            // StepMode.Execute.
            this.CommandExecution.AddCommand(new AnalogOutputExecuteStepCommand());
        }

        public void Clear()
        {
            // These methods only queue commands on CommandExecution; nothing reaches the engine
            // until ExecuteAsync.
            this.CommandExecution.AddCommand(new AnalogOutputClearCommand());
        }

        public void Enable()
        {
            this.CommandExecution.AddCommand(new AnalogOutputOnOffCommand { On = true });
        }

        public void Disable()
        {
            this.CommandExecution.AddCommand(new AnalogOutputOnOffCommand { On = false });
        }

        public async Task LoadStepValuesAsync()
        {
            await this.CommandExecution.LoadAnalogOutputStepValuesAsync();
        }

        public void ExecuteStepValues()
        {
            this.CommandExecution.AddCommand(new AnalogOutputExecuteStepCommand { StepMode = StepMode.Execute });
        }

        public void SaveSignalParameters()
        {
            this.CommandExecution.AddCommand(new AnalogOutputSaveRestoreCommand { Save = true });
        }

        public void RestoreSavedSignalParameters()
        {
            this.CommandExecution.AddCommand(new AnalogOutputSaveRestoreCommand { Save = false });
        }

        public void SynchronizeToExternalSource(bool enabled, bool negativeSlope)
        {
            this.CommandExecution.AddCommand(new AnalogOutputSynchronizeToExternalSourceCommand { On = enabled, NegativeSlope = negativeSlope });
        }

        public Task ExecuteAsync()
        {
            this.VerifyAccess();

            // Resets status first, so stale overload, temperature and safety flags are not carried
            // into the run and the next poll reports all channels again.
            this.ResetStatus();

            return this.CommandExecution.ExecuteAsync();
        }

        private void AnalogOutputChanges(TimeSpan timeStamp)
        {
            this.OnOutputValueChanged(new OutputValueChangedEventArgs(timeStamp));
        }

        private void OnOutputValueChanged(OutputValueChangedEventArgs e)
        {
            this.VerifyAccess();

            // Raised only after VerifyAccess passes, so a caller without access gets the check's
            // failure instead of the event.
            this.OutputValueChanged?.Invoke(this, e);
        }

        private void OnOverloadStatusChanged(OverloadStatusChangedEventArgs e)
        {
            // No access check here: this is reached from the polling callback through
            // UpdateOverload.
            this.OverloadStatusChanged?.Invoke(this, e);
        }

        internal void UpdateOverload(int newVoltageOverloadMask, int newCurrentOverloadMask)
        {
            // overloadsStatus collects every checked channel of both signal types;
            // changedOverloads collects only those whose bit changed or whose old mask was -1.
            var overloadsStatus = new List<OverloadInfo>();
            var changedOverloads = new List<OverloadInfo>();

            lock (this.voltageTuples)
            {
                // The stored mask is replaced with the new one under the matching table lock.
                // Voltage is handled before current, so both lists keep voltage entries first.
                Interlocked.Exchange(
                    ref this.voltageOverloadMask,
                    UpdateOverloadCore(
                        this.voltageOverloadMask,
                        newVoltageOverloadMask,
                        this.voltageTuples.Values,
                        overloadsStatus,
                        changedOverloads));
            }

            lock (this.currentTuples)
            {
                Interlocked.Exchange(
                    ref this.currentOverloadMask,
                    UpdateOverloadCore(
                        this.currentOverloadMask,
                        newCurrentOverloadMask,
                        this.currentTuples.Values,
                        overloadsStatus,
                        changedOverloads));
            }

            // The event fires only if some channel changed, but then it carries the full status
            // list as well.
            if (changedOverloads.Count > 0)
            {
                Log.Default.Trace(
                    this.Engine.TestSetId,
                    "AnalogOutputs:UpdateOverload: {0} {1}",
                    newVoltageOverloadMask,
                    newCurrentOverloadMask);
                this.OnOverloadStatusChanged(new OverloadStatusChangedEventArgs(overloadsStatus, changedOverloads));
            }
        }

        private IReadOnlyList<string> GetSequenceCancelCommands()
        {
            if (!this.resourceRequested)
            {
                return Array.Empty<string>();
            }

            var result = new List<string>();

            lock (this.voltageTuples)
            {
                lock (this.currentTuples)
                {
                    // Every channel of every voltage and current tuple gets a sine with amplitude
                    // 0. A tuple channel that is not a Channel is skipped by OfType.
                    foreach (var channel in this.voltageTuples.Values.Concat(this.currentTuples.Values)
                        .SelectMany(x => x.Channels).OfType<Channel>())
                    {
                        result.Add(SC.Format("out:ana:{0}:wav(sin);a(0)", channel.ToCmd()));
                    }
                }
            }

            // Added even when no tuples exist, so a requested but unconfigured function still
            // sends the switch-on command.
            result.Add("out:ana:on");

            return result;
        }

        /// <summary>
        /// Each tuple, ordered by TripleNumber, owns three consecutive bits starting at position ×
        /// 3, and only its first three channels are checked. For example, the second tuple's third
        /// channel uses bit 1 × 3 + 2 = 5, value 32. The position counts tuples in sorted order,
        /// not the TripleNumber itself.
        /// </summary>
        private static int UpdateOverloadCore(
            int oldOverloadMask,
            int newOverloadMask,
            IReadOnlyCollection<AnalogOutputTuple> triples,
            IList<OverloadInfo> overloadsStatus,
            IList<OverloadInfo> changedOverloads)
        {
            var index = 0;
            foreach (var triple in triples.OrderBy(x => x.TripleNumber))
            {
                var channelIndex = 0;

                foreach (var channel in triple.Channels)
                {
                    var status = (newOverloadMask & (1 << ((index * 3) + channelIndex))) != 0;

                    var overloadInfo = new OverloadInfo(channel, status);
                    overloadsStatus.Add(overloadInfo);

                    // A channel counts as changed when its bit differs from the old mask, or
                    // always when the old mask is the -1 reset marker.
                    if (((newOverloadMask & (1 << ((index * 3) + channelIndex))) !=
                         (oldOverloadMask & (1 << ((index * 3) + channelIndex))))
                        || oldOverloadMask == -1)
                    {
                        changedOverloads.Add(overloadInfo);
                    }

                    channelIndex++;
                    if (channelIndex >= 3)
                    {
                        break;
                    }
                }

                index++;
            }

            // Always returns the new mask unchanged; the caller stores it as the baseline for the
            // next comparison.
            return newOverloadMask;
        }

        public void ResetOverloadStatus()
        {
            // Only the masks are reset here; ResetStatus also clears the temperature and safety
            // flags.
            Interlocked.Exchange(ref this.voltageOverloadMask, -1);
            Interlocked.Exchange(ref this.currentOverloadMask, -1);
        }

        private void ResetStatus()
        {
            this.ResetOverloadStatus();

            // The flags are cleared on the main thread through SetProperty, while the masks above
            // are reset at once on the calling thread.
            this.RunInMainThread(() =>
            {
                this.OverTemperatureError = false;
                this.SafetySwitchOffBecauseOfDisarm = false;
                this.SafetySwitchOffBecauseOfEmergencyOff = false;
            });
        }

        private void SequenceExecutionStarting(object sender, EventArgs e)
        {
            this.ResetStatus();
        }

        protected override void OnOffline(EventArgs e)
        {
            // Only local state is cleared here; unlike ReleaseAsync, no event buffer release,
            // configuration clear or resource unlock is sent.
            this.ClearState();

            base.OnOffline(e);
        }

        private void ClearState()
        {
            this.pollingTask.IsEnabled = false;
            // With the flag false, GetSequenceCancelCommands returns an empty list and a later
            // RequestAsync runs its full sequence again.
            this.resourceRequested = false;

            Interlocked.Exchange(ref this.amplifierConfigs, Array.Empty<IAmplifierConfiguration>());
            this.UpdateVoltagesAndCurrents();

            this.ResetStatus();
        }

        /// <summary>
        /// Only sets flags and never clears them; they stay true until ResetStatus runs on
        /// configure, execute, sequence start or state clearing.
        /// </summary>
        public void NotifyInternalErrors(InternalErrors internalErrors)
        {
            if (internalErrors.HasFlag(InternalErrors.SafetySwitchOffBecauseOfDisarm))
            {
                this.SafetySwitchOffBecauseOfDisarm = true;
            }

            if (internalErrors.HasFlag(InternalErrors.SafetySwitchOffBecauseOfEmergencyOff))
            {
                this.SafetySwitchOffBecauseOfEmergencyOff = true;
            }
        }

        private void PollingTaskExecuted(IReadOnlyList<string> results)
        {
            // Each result is parsed, and only its first element is used as the integer value.
            var voltageOverload = SC.ParseResult(results[0]);
            var currentOverload = SC.ParseResult(results[1]);
            var tempHlim = SC.ParseResult(results[2]);
            var tempLlim = SC.ParseResult(results[3]);

            this.UpdateOverload(SC.ParseInt(voltageOverload[0]), SC.ParseInt(currentOverload[0]));

            // If either temperature value is above 0, the error flag is set. It is never cleared
            // here, only by ResetStatus.
            if (SC.ParseInt(tempHlim[0]) > 0 || SC.ParseInt(tempLlim[0]) > 0)
            {
                this.OverTemperatureError = true;
            }
        }
    }
}
