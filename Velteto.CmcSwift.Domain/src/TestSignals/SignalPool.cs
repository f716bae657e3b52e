/*
 * Keeps four signal lists (voltage outputs, current outputs, binary inputs and binary outputs) in
 * step with the configs in TestSetConfig. On initialization it registers itself as the trigger
 * service for itself and as the analog-output-config service for its parent, so zero-config
 * changes rebuild the analog lists. A pool that was not deserialized builds all four lists at that
 * point. Each rebuild creates fresh signal objects and merges them into the existing list through
 * a comparer. Analog rebuilds carry ratio values and setting modes over from the previous signals
 * of the same config. The overload trigger and the binary input triggers switch each other off.
 */
using System.Linq;
using System.Runtime.Serialization;
using Velteto.DomainComposition;
using Velteto.CmcSwift.Domain.Foundation;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSetCapabilities;

namespace Velteto.CmcSwift.Domain.TestSignals
{
    [DataContract]
    public class SignalPool : Composite, ITriggerChangedService, IAnalogOutputConfigChangedService
    {
        [DataMember]
        private readonly ContainedList<VOutputSignal> vOutputSignals;
        [DataMember]
        private readonly ContainedList<IOutputSignal> iOutputSignals;
        [DataMember]
        private readonly ContainedList<BinaryInputSignal> binaryInputSignals;
        [DataMember]
        private readonly ContainedList<BinaryOutputSignal> binaryOutputSignals;
        /// <summary>
        /// Set to false whenever a binary input trigger is reported as activated through
        /// ITriggerChangedService.
        /// </summary>
        [DataMember]
        private bool switchOffOverloadTrigger;

        public SignalPool(bool isDeserializing, TestSetConfig testSetConfig) : base(isDeserializing)
        {
            TestSetConfig = testSetConfig;
            vOutputSignals = new ContainedList<VOutputSignal>(this);
            iOutputSignals = new ContainedList<IOutputSignal>(this);
            binaryInputSignals = new ContainedList<BinaryInputSignal>(this);
            binaryOutputSignals = new ContainedList<BinaryOutputSignal>(this);
        }

        /// <summary>
        /// TestSetConfig stays null here until it is assigned through the internal setter.
        /// VerifyConsistency and the Update methods all read it.
        /// </summary>
        private SignalPool() : this(true, null)
        { }

        internal TestSetConfig TestSetConfig { get; set; }

        public ContainedList<VOutputSignal> VOutputSignals => vOutputSignals;

        public ContainedList<IOutputSignal> IOutputSignals => iOutputSignals;

        public ContainedList<BinaryInputSignal> BinaryInputSignals => binaryInputSignals;

        public ContainedList<BinaryOutputSignal> BinaryOutputSignals => binaryOutputSignals;

        public bool SwitchOffOverloadTrigger
        {
            get => switchOffOverloadTrigger;
            set
            {
                if (!SetProperty(ref switchOffOverloadTrigger, value))
                {
                    return;
                }
                // Switching the overload trigger on turns off the trigger of each binary input
                // signal. Switching it off leaves them as they are.
                if (SwitchOffOverloadTrigger == true)
                {
                    foreach (var testSignal in BinaryInputSignals)
                    {
                        testSignal.SwitchOffTrigger = false;
                    }
                }
            }
        }

        /// <summary>
        /// The converse of the setter above: an activated input trigger switches the overload
        /// trigger off.
        /// </summary>
        void ITriggerChangedService.NotifyTriggerActivated()
        {
            SwitchOffOverloadTrigger = false;
        }

        void IAnalogOutputConfigChangedService.NotifyAnalogOutputConfigChanged()
        {
            UpdateAnalogOutputSignals();
        }

        internal bool VerifyConsistency()
        {
            // Each signal contributes its config's wiring image index, so a two-channel config
            // appears twice, once per signal.
            return TestSetConfig.Capability.VerifySelectedIndices(
                vOutputSignals.Select(x => x.Config.WiringImageIndex),
                iOutputSignals.Select(x => x.Config.WiringImageIndex));
        }

        internal void UpdateAnalogOutputSignals()
        {
            // Both using scopes end only after both lists are rebuilt, so the deferral on each
            // list covers both updates.
            using (vOutputSignals.DeferCollectionChangedNotifications())
            using (iOutputSignals.DeferCollectionChangedNotifications())
            {
                UpdateAnalogOutputSignals(vOutputSignals, TestSetConfig.VOutputConfigs,
                        (cap, idx) => cap.GetVConfig(idx),
                        (channelsCount, config, configChannelIndex, hasNAuto, isRatioEnabled, prim, sec, nPrim, nSec) =>
                            new VOutputSignal(false, channelsCount, config, configChannelIndex, hasNAuto, isRatioEnabled, prim, sec, nPrim, nSec));

                UpdateAnalogOutputSignals(iOutputSignals, TestSetConfig.IOutputConfigs,
                        (cap, idx) => cap.GetIConfig(idx),
                        (channelsCount, config, configChannelIndex, hasNAuto, isRatioEnabled, prim, sec, nPrim, nSec) =>
                            new IOutputSignal(false, channelsCount, config, configChannelIndex, hasNAuto, isRatioEnabled, prim, sec, nPrim, nSec));
            }
        }

        internal void UpdateBinaryInputSignals()
        {
            // Every config gets a new signal with an empty string argument. Merge then brings the
            // stored list in line with these signals, using the comparer to match entries.
            var newSignals = TestSetConfig.BinaryInputConfigs
                .Select(x => new BinaryInputSignal(false, x, ""))
                .ToArray();

            System.Waf.Foundation.CollectionHelper.Merge(
                binaryInputSignals,
                newSignals,
                BinaryInputSignalComparer.Instance);
        }

        internal void UpdateBinaryOutputSignals()
        {
            var newSignals = TestSetConfig.BinaryOutputConfigs
                .Select(x => new BinaryOutputSignal(false, x, ""))
                .ToArray();

            System.Waf.Foundation.CollectionHelper.Merge(
                binaryOutputSignals,
                newSignals,
                BinaryOutputSignalComparer.Instance);
        }

        /// <summary>
        /// Shared rebuild for voltage and current outputs. The delegates supply the capability
        /// lookup per wiring image index and the concrete signal constructor.
        /// </summary>
        private void UpdateAnalogOutputSignals<T>(
            IList<T> target,
            IReadOnlyList<AnalogOutputConfig> configs,
            Func<TestSetCapability, int, AnalogOutputInfo> getConfig,
            Func<int, AnalogOutputConfig, int, bool, bool, double?, double?, double?, double?, T> createSignal)
            where T : class, IAnalogOutputSignal
        {
            // A config whose ZeroConfig is not in this same list loses the pairing. Clearing goes
            // through the ZeroConfig setter, which sends the change notification.
            foreach (var config in configs.Where(x => x.ZeroConfig != null && !configs.Contains(x.ZeroConfig)))
            {
                config.ClearZeroConfig();
            }

            var newSignals = new List<T>();
            // Configs serving as another config's zero config get no signals of their own; the
            // loop below excludes them.
            var newZeroConfigs = configs.Select(x => x.ZeroConfig).WhereNotNull().ToArray();
            var ratioMapping = new List<(T, IAnalogOutputSignal)>();
            var nRatioMapping = new List<(T, IAnalogOutputSignal)>();
            foreach (var config in configs.Except(newZeroConfigs))
            {
                var info = getConfig(TestSetConfig.Capability, config.WiringImageIndex);
                // A two-channel output becomes two signals, each reported with one channel. Any
                // other count gives a single signal carrying that count. For example, 2 gives
                // channel indices 0 and 1 with channelsCount 1 each, while 3 gives one signal with
                // channelsCount 3.
                var channelsCount = info.ChannelsCount == 2 ? 1 : info.ChannelsCount;

                // Old signals are matched by config reference in list order, so the first feeds
                // channel 0 and the second feeds channel 1.
                var oldSignals = target.Where(x => x.Config == config).ToArray();
                var oldSignal0 = oldSignals.Length < 1 ? null : oldSignals[0];
                var oldSignal1 = oldSignals.Length < 2 ? null : oldSignals[1];

                T CreateSignal(int configChannelIndex, IAnalogOutputSignal? old)
                {
                    // Without an old signal, ratio is enabled by default and all four ratio values
                    // are null.
                    var signal = createSignal(
                        channelsCount,
                        config,
                        configChannelIndex,
                        info.HasNAuto,
                        old?.IsRatioEnabled ?? true,
                        old?.Ratio.Setting.Primary.Value,
                        old?.Ratio.Setting.Secondary.Value,
                        old?.NRatio?.Setting.Primary.Value,
                        old?.NRatio?.Setting.Secondary.Value);
                    // Pairs are recorded so that setting modes can be copied after the merge.
                    if (old != null)
                    {
                        ratioMapping.Add((signal, old));
                    }
                    if (signal.NRatio != null)
                    {
                        // The N ratio mode is carried over only when both the new and the old
                        // signal have an NRatio.
                        if (old?.NRatio != null)
                        {
                            nRatioMapping.Add((signal, old));
                        }
                    }
                    return signal;
                }
                var newSignal0 = CreateSignal(0, oldSignal0);
                newSignals.Add(newSignal0);
                if (info.ChannelsCount == 2)
                {
                    var newSignal1 = CreateSignal(1, oldSignal1);
                    newSignals.Add(newSignal1);
                }
            }

            System.Waf.Foundation.CollectionHelper.Merge(
                target,
                newSignals,
                AnalogOutputSignalComparer<T>.Instance);

            // Setting modes are copied onto the newly created signal objects once the merge has
            // run.
            foreach (var (newSignal, old) in ratioMapping)
            {
                newSignal.Ratio.SettingMode = old.Ratio.SettingMode;
            }
            foreach (var (newSignal, old) in nRatioMapping)
            {
                newSignal.NRatio!.SettingMode = old.NRatio!.SettingMode;
            }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            ServiceLocator.Add<ITriggerChangedService>(this, this);
            // Registered under the parent, so config changes looked up from that scope reach this
            // pool.
            ServiceLocator.Add<IAnalogOutputConfigChangedService>(Parent!, this);

            // Deserialized pools keep their stored lists; only new pools build them from the
            // configs.
            if (!IsDeserialized)
            {
                UpdateAnalogOutputSignals();
                UpdateBinaryInputSignals();
                UpdateBinaryOutputSignals();
            }

            // If any binary input already has its trigger set, the overload trigger is forced off
            // to keep the two exclusive.
            if (BinaryInputSignals.Any(x => x.SwitchOffTrigger))
            {
                SwitchOffOverloadTrigger = false;
            }
        }
    }
}
