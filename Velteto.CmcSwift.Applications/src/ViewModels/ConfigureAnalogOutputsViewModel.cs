/*
 * Presents a test set configuration's analog voltage (V) and current (I) outputs as selectable
 * models and lets the user chain several selected single outputs into one, or split chained
 * outputs back into single ones. TestSetConfig is set once; setting it subscribes to the config
 * and derives the Capability, which triggers the first rebuild. After that, a capability change, a
 * selection change or a chain/unchain action rebuilds both model lists through
 * UpdateOutputConfigs. Each list holds one model per config already in the TestSetConfig, plus one
 * model per capability group that no config covers yet. Both commands share
 * ChainOrUnchainOutputsCore, which either only reports whether an action is possible or carries it
 * out.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Waf.Applications;

namespace Velteto.CmcSwift.Applications.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Velteto.CmcSwift.Applications.DataModels;
    using Velteto.CmcSwift.Applications.Views;
    using Velteto.CmcSwift.Domain.Core;
    using Velteto.CmcSwift.Domain.TestSetCapabilities;
    using Velteto.CmcSwift.Domain.TestSetConfigs;
    using Velteto.DomainComposition;

    public class ConfigureAnalogOutputsViewModel : ViewModelCore<IConfigureAnalogOutputsView>
    {
        /// <summary>
        /// Its CanExecute and Execute both go through ChainOrUnchainOutputsCore with SignalType.V,
        /// in evaluate-only and execute mode respectively.
        /// </summary>
        private readonly DelegateCommand chainVoltageOutputsCommand;

        private readonly DelegateCommand chainCurrentOutputsCommand;

        /// <summary>
        /// Recomputed at the end of every UpdateOutputConfigs from the current V selection.
        /// </summary>
        private bool isUnchainVoltagesPossible;

        private bool isUnchainCurrentsPossible;

        private TestSetConfig testSetConfig;

        private TestSetCapability capability;

        /// <summary>
        /// Starts as an empty array rather than null, so the first SequenceEqual in
        /// UpdateOutputConfigs and the unsubscribe loop in SetOutputGroupList have a list to work
        /// on.
        /// </summary>
        private IReadOnlyList<AnalogOutputConfigModel> vOutputConfigModels = Array.Empty<AnalogOutputConfigModel>();

        private IReadOnlyList<AnalogOutputConfigModel> iOutputConfigModels = Array.Empty<AnalogOutputConfigModel>();

        public ConfigureAnalogOutputsViewModel(IConfigureAnalogOutputsView view)
            : base(view, false)
        {
            // Both commands are built from the same core method, so the enabled state and the
            // action always apply the same rules.
            chainVoltageOutputsCommand = new DelegateCommand(
                ChainOrUnchainVoltageOutputs,
                CanChainOrUnchainVoltageOutputs);

            chainCurrentOutputsCommand = new DelegateCommand(
                ChainOrUnchainCurrentOutputs,
                CanChainOrUnchainCurrentOutputs);
        }

        public bool IsUnchainVoltagesPossible
        {
            get => isUnchainVoltagesPossible;
            private set => SetProperty(ref isUnchainVoltagesPossible, value);
        }

        public bool IsUnchainCurrentsPossible
        {
            get => isUnchainCurrentsPossible;
            private set => SetProperty(ref isUnchainCurrentsPossible, value);
        }

        public ICommand ChainVoltageOutputsCommand => chainVoltageOutputsCommand;

        public ICommand ChainCurrentOutputsCommand => chainCurrentOutputsCommand;

        public TestSetConfig TestSetConfig
        {
            get => testSetConfig;
            // One-time setter: a second assignment throws. A null value fails when the handler is
            // attached. Capability is assigned last because its setter calls UpdateOutputConfigs,
            // which reads TestSetConfig.
            set
            {
                if (testSetConfig != null) { throw new InvalidOperationException("Already set."); }
                testSetConfig = value;
                testSetConfig.PropertyChanged += TestSetConfigPropertyChanged;
                Capability = TestSetCapability.GetCapability(testSetConfig.TestSet);
            }
        }

        public TestSetCapability Capability
        {
            get => capability;
            set
            {
                // SetProperty returns false when the value is unchanged, so a TestSet change that
                // yields the same capability skips the rebuild.
                if (!SetProperty(ref capability, value))
                {
                    return;
                }

                UpdateOutputConfigs();
            }
        }

        public IReadOnlyList<AnalogOutputConfigModel> VOutputConfigModels
        {
            get => vOutputConfigModels;
            // Routed through SetOutputGroupList so the IsSelected handler moves from the old
            // models to the new ones.
            private set => SetOutputGroupList(ref vOutputConfigModels, value);
        }

        public IReadOnlyList<AnalogOutputConfigModel> IOutputConfigModels
        {
            get => iOutputConfigModels;
            private set => SetOutputGroupList(ref iOutputConfigModels, value);
        }

        public void ViewDisappearing()
        {
            TestSetConfig.CheckAnalogOutputConfigs();
        }

        private void UpdateOutputConfigs()
        {
            // Each existing config is resolved by its WiringImageIndex to the capability mapping
            // that lists the groups it covers and the configs available for them.
            var vMappings = TestSetConfig.VOutputConfigs.Select(x => Capability.GetVMapping(x.WiringImageIndex)).ToArray();
            var iMappings = TestSetConfig.IOutputConfigs.Select(x => Capability.GetIMapping(x.WiringImageIndex)).ToArray();

            var vOutputModels = new List<AnalogOutputConfigModel>();
            var iOutputModels = new List<AnalogOutputConfigModel>();

            var vOutputGroups = capability.VOutputGroups;
            var iOutputGroups = capability.IOutputGroups;

            foreach (var mapping in vMappings)
            {
                // The last flag is true only when the mapping spans more than one group. For
                // example, a config covering two V groups passes true and a single-group config
                // passes false.
                vOutputModels.Add(new AnalogOutputConfigModel(
                    SignalType.V,
                    Capability.TestSetType,
                    mapping.Groups,
                    mapping.Configs,
                    TestSetConfig.VOutputConfigs,
                    TestSetConfig.AddVOutputConfigSorted,
                    true,
                    true,
                    mapping.Groups.Count > 1));
            }

            foreach (var mapping in iMappings)
            {
                iOutputModels.Add(new AnalogOutputConfigModel(
                    SignalType.I,
                    Capability.TestSetType,
                    mapping.Groups,
                    mapping.Configs,
                    TestSetConfig.IOutputConfigs,
                    TestSetConfig.AddIOutputConfigSorted,
                    true,
                    true,
                    mapping.Groups.Count > 1));
            }

            // Groups already covered by an existing config, per signal; these are excluded below
            // so no group gets two models.
            var vMappedGroups = vMappings.SelectMany(x => x.Groups).ToArray();
            var iMappedGroups = iMappings.SelectMany(x => x.Groups).ToArray();

            foreach (var group in vOutputGroups.Except(vMappedGroups))
            {
                var vOutputConfigs = capability.GetVOutputConfigs(new[] { group });
                var isUnchainable = !iMappedGroups.Contains(group);

                vOutputModels.Add(new AnalogOutputConfigModel(
                    SignalType.V,
                    Capability.TestSetType,
                    new[] { group },
                    vOutputConfigs,
                    TestSetConfig.VOutputConfigs,
                    TestSetConfig.AddVOutputConfigSorted,
                    isUnchainable,
                    false,
                    false));
            }

            foreach (var group in iOutputGroups.Except(iMappedGroups))
            {
                var iOutputConfigs = capability.GetIOutputConfigs(new[] { group });
                var isUnchainable = !vMappedGroups.Contains(group);
                iOutputModels.Add(new AnalogOutputConfigModel(
                    SignalType.I,
                    Capability.TestSetType,
                    new[] { group },
                    iOutputConfigs,
                    TestSetConfig.IOutputConfigs,
                    TestSetConfig.AddIOutputConfigSorted,
                    isUnchainable,
                    false,
                    false));
            }

            // Ordering by GroupsName gives a stable order, so the comparison below is not affected
            // by the order in which models were added.
            var newVOutputs = vOutputModels.OrderBy(x => x.GroupsName).ToArray();
            var newIOutputs = iOutputModels.OrderBy(x => x.GroupsName).ToArray();

            // The list is replaced only when the comparer reports a difference, so an identical
            // rebuild keeps the existing model instances and their event subscriptions.
            if (!VOutputConfigModels.SequenceEqual(newVOutputs, AnalogOutputConfigModel.Comparer.Default))
            {
                VOutputConfigModels = newVOutputs;
            }

            if (!IOutputConfigModels.SequenceEqual(newIOutputs, AnalogOutputConfigModel.Comparer.Default))
            {
                IOutputConfigModels = newIOutputs;
            }

            // Selections and configs may have changed, so both commands re-query CanExecute.
            chainVoltageOutputsCommand.RaiseCanExecuteChanged();
            chainCurrentOutputsCommand.RaiseCanExecuteChanged();
            // Example: one selected chained V model plus one selected unchained model gives true,
            // but two or more selected unchained models give false, and so do no selected chained
            // ones.
            IsUnchainVoltagesPossible = VOutputConfigModels.Any(x => x.IsSelected && x.IsChained) && VOutputConfigModels.Count(x => x.IsSelected && !x.IsChained) < 2;
            IsUnchainCurrentsPossible = GetIsUnchainOnIOutputsPossible();
            ViewCore.UpdateTuplesVisibility();
        }

        private bool GetIsUnchainOnIOutputsPossible()
        {
            var unchainedIOutputs = IOutputConfigModels.Where(x => x.IsSelected && !x.IsChained)
                .SelectMany(x => x.Groups).ToArray();

            var chainedIOutputs = IOutputConfigModels.Where(x => x.IsSelected && x.IsChained)
                .SelectMany(x => x.Groups).ToArray();

            if (unchainedIOutputs.Length >= 2 && capability.GetIOutputConfigs(unchainedIOutputs).Any())
            {
                return false;
            }

            return chainedIOutputs.Any();
        }

        private void SetOutputGroupList(
            ref IReadOnlyList<AnalogOutputConfigModel> target,
            IReadOnlyList<AnalogOutputConfigModel> newList,
            [CallerMemberName] string propertyName = null)
        {
            // The old list is captured before SetProperty overwrites the target through the ref,
            // so its handlers can still be detached.
            var oldList = target;

            if (SetProperty(ref target, newList, propertyName))
            {
                foreach (var oldModel in oldList)
                {
                    oldModel.PropertyChanged -= OutputGroupModelPropertyChanged;
                }

                foreach (var newModel in newList)
                {
                    newModel.PropertyChanged += OutputGroupModelPropertyChanged;
                }
            }
        }

        private void OutputGroupModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only selection changes rebuild the lists. Any other model property change is ignored
            // here.
            if (e.PropertyName == nameof(AnalogOutputConfigModel.IsSelected))
            {
                UpdateOutputConfigs();
            }
        }

        private void TestSetConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A TestSet change recomputes the capability, which rebuilds the lists only if the
            // capability differs.
            if (e.PropertyName == nameof(Domain.TestSetConfigs.TestSetConfig.TestSet))
            {
                Capability = TestSetCapability.GetCapability(TestSetConfig.TestSet);
            }
        }

        private bool CanChainOrUnchainVoltageOutputs()
        {
            return ChainOrUnchainOutputsCore(SignalType.V, false);
        }

        private bool CanChainOrUnchainCurrentOutputs()
        {
            return ChainOrUnchainOutputsCore(SignalType.I, false);
        }

        private void ChainOrUnchainVoltageOutputs()
        {
            ChainOrUnchainOutputsCore(SignalType.V, true);
        }

        private void ChainOrUnchainCurrentOutputs()
        {
            ChainOrUnchainOutputsCore(SignalType.I, true);
        }

        /// <summary>
        /// With doExecute false, it returns true when either chaining or unchaining is possible.
        /// With doExecute true, it performs the action and always returns false. Chaining is tried
        /// first: if it succeeds, unchaining is skipped.
        /// </summary>
        private bool ChainOrUnchainOutputsCore(SignalType signalChainMode, bool doExecute)
        {
            var unchainedOutputModels = signalChainMode == SignalType.V
                ? VOutputConfigModels.Where(x => x.IsSelected && !x.IsChained).ToArray()
                : IOutputConfigModels.Where(x => x.IsSelected && !x.IsChained).ToArray();

            // Chaining needs at least two selected unchained models. The capability is asked for
            // configs that cover all their groups together.
            if (unchainedOutputModels.Count() > 1)
            {
                var selectedGroups = unchainedOutputModels.SelectMany(x => x.Groups)
                    .ToArray();

                var newConfigs = capability.GetOutputConfigs(signalChainMode, selectedGroups);

                var outputConfigs = signalChainMode == SignalType.V
                    ? TestSetConfig.VOutputConfigs
                    : TestSetConfig.IOutputConfigs;

                // In execute mode, ChainOutputs does nothing if newConfigs is empty, and the
                // method falls through to the unchain step. The same fall-through happens in
                // evaluate mode.
                if (doExecute)
                {
                    ChainOutputs(newConfigs, unchainedOutputModels, outputConfigs);
                }
                else if (newConfigs.Any())
                {
                    return true;
                }

                if (doExecute && newConfigs.Any())
                {
                    // After a successful chain, the lists are rebuilt and the method returns, so a
                    // selected chained model is not split in the same action.
                    UpdateOutputConfigs();
                    return false;
                }
            }

            var chainedOutputModels = signalChainMode == SignalType.V
                ? VOutputConfigModels.Where(x => x.IsSelected && x.IsChained).ToArray()
                : IOutputConfigModels.Where(x => x.IsSelected && x.IsChained).ToArray();

            if (chainedOutputModels.Any())
            {
                if (!doExecute)
                {
                    return true;
                }

                // Unchaining removes every selected chained model's config, then adds one
                // single-group config per group it covered.
                foreach (var model in chainedOutputModels)
                {
                    model.RemoveOutputConfig();
                }

                if (signalChainMode == SignalType.V)
                {
                    foreach (var group in chainedOutputModels.SelectMany(x => x.Groups))
                    {
                        // Uses the first config the capability offers for that single group. This
                        // assumes the capability returns at least one config per group.
                        var wiringImageIndex = capability.GetVOutputConfigs(new[] { group })[0].WiringImageIndex;
                        TestSetConfig.AddVOutputConfigSorted(new AnalogOutputConfig(
                            false,
                            SignalType.V,
                            wiringImageIndex));
                    }
                }
                else
                {
                    foreach (var group in chainedOutputModels.SelectMany(x => x.Groups))
                    {
                        var wiringImageIndex = capability.GetIOutputConfigs(new[] { group })[0].WiringImageIndex;
                        TestSetConfig.AddIOutputConfigSorted(new AnalogOutputConfig(
                            false,
                            SignalType.I,
                            wiringImageIndex));
                    }
                }

                // The rebuild must come first so that the new single-group models exist before
                // they are reselected below.
                UpdateOutputConfigs();

                if (signalChainMode == SignalType.V)
                {
                    // A rebuilt model is reselected when its first group was part of a split
                    // chain, so the selection follows the outputs. Each change to IsSelected can
                    // trigger another rebuild through OutputGroupModelPropertyChanged.
                    foreach (var model in VOutputConfigModels.Where(x => chainedOutputModels
                                 .SelectMany(c => c.Groups)
                                 .Contains(x.Groups[0])))
                    {
                        model.IsSelected = true;
                    }
                }
                else
                {
                    foreach (var model in IOutputConfigModels.Where(x => chainedOutputModels
                                 .SelectMany(c => c.Groups)
                                 .Contains(x.Groups[0])))
                    {
                        model.IsSelected = true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Replaces the configs of all given unchained models with one config built from the first
        /// offered AnalogOutputConfig's signal type and wiring index. Nothing happens when no
        /// config is offered.
        /// </summary>
        private static void ChainOutputs(
            IReadOnlyList<AnalogOutputInfo> newConfigs,
            IEnumerable<AnalogOutputConfigModel> unchainedOutputModels,
            IList<AnalogOutputConfig> outputConfigs)
        {
            if (newConfigs.Any())
            {
                foreach (var model in unchainedOutputModels)
                {
                    model.RemoveOutputConfig();
                }

                // Appended directly to the passed list of the signal's output configs.
                outputConfigs.Add(new AnalogOutputConfig(
                    false,
                    newConfigs[0].SignalType,
                    newConfigs[0].WiringImageIndex));
            }
        }
    }
}
