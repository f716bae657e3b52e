/*
 * Does the same job for binary outputs: one BinaryOutputConfigModel per output the test set
 * offers, kept in step with TestSetConfig.BinaryOutputConfigs and the binary output signals in
 * Root.SignalPool. Enabling a model inserts a config in index order and attaches the signal for
 * it. Disabling removes the signal and the config again. The output count follows the test set
 * capability and is refreshed when the test set changes. Root has to be set before TestSetConfig,
 * since assigning the config can build the models from the signal pool and the sequence.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class BinaryOutputsViewModel : ViewModelCore<IBinaryOutputsView>
{
    private TestSetConfig? testSetConfig;
    private int binaryOutputsCount;
    private IReadOnlyList<BinaryOutputConfigModel> binaryOutputModels = [];

    public BinaryOutputsViewModel(IBinaryOutputsView view) : base(view, false)
    {
        ResetCommand = new DelegateCommand(ResetAll);
    }

    public System.Windows.Input.ICommand ResetCommand { get; }

    public DomainRoot Root { get; set; }

    public TestSetConfig TestSetConfig
    {
        get => testSetConfig!;
        set
        {
            // Guards the single assignment; the handler attached below is not removed anywhere in
            // this class.
            if (testSetConfig is not null)
                throw new InvalidOperationException("Already set.");

            testSetConfig = value;
            testSetConfig.PropertyChanged += TestSetConfigPropertyChanged;
            // no sync between signals and test set config is needed,
            // because the binary outputs test set config cant change (fixed at creation)

            BinaryOutputsCount = TestSetCapability.GetCapability(testSetConfig.TestSet).BinaryOutputsCount;
        }
    }

    public int BinaryOutputsCount
    {
        get => binaryOutputsCount;
        set
        {
            if (!SetProperty(ref binaryOutputsCount, value))
                return;
            // Rebuilds the model list only when the count really changed.
            UpdateBinaryOutputSignalModels();
        }
    }

    private void UpdateBinaryOutputSignalModels()
    {
        // Skips the rebuild when there is already one model per output.
        if (BinaryOutputModels.Count == BinaryOutputsCount)
            return;

        var tempList = new List<BinaryOutputConfigModel>();

        // Outputs are numbered from 1. A model is enabled and linked exactly when the pool holds a
        // signal whose config has that index. SingleOrDefault throws if two signals share an
        // index.
        for (int i = 1; i <= BinaryOutputsCount; i++)
        {
            var matchingSignal = Root.SignalPool.BinaryOutputSignals
                .SingleOrDefault(x => x.Config.Index == i);

            tempList.Add(matchingSignal is not null
                ? new BinaryOutputConfigModel(i, true, Root.Sequence, matchingSignal)
                : new BinaryOutputConfigModel(i, false, Root.Sequence, null));
        }

        BinaryOutputModels = tempList;
    }

    public IReadOnlyList<BinaryOutputConfigModel> BinaryOutputModels
    {
        get { return binaryOutputModels; }
        // Goes through SetBinaryOutputSignalList so the IsEnabled handlers move from the old list
        // to the new one.
        private set { SetBinaryOutputSignalList(ref binaryOutputModels, value); }
    }


    #region Sync with Signal Config

    private void TestSetConfigPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TestSetConfig.TestSet))
            BinaryOutputsCount = TestSetCapability.GetCapability(testSetConfig!.TestSet).BinaryOutputsCount;

    }

    private void SetBinaryOutputSignalList(
        ref IReadOnlyList<BinaryOutputConfigModel> target,
        IReadOnlyList<BinaryOutputConfigModel> newList,
        [CallerMemberName] string? propertyName = null)
    {
        var oldList = target;
        // Handlers are moved only when the list instance actually changed, so assigning the same
        // list keeps each handler attached just once.
        if (SetProperty(ref target, newList, propertyName))
        {
            foreach (var item in oldList)
                item.PropertyChanged -= OutputModelPropertyChanged;

            foreach (var item in newList)
                item.PropertyChanged += OutputModelPropertyChanged;
        }
    }

    private void OutputModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BinaryOutputConfigModel.IsEnabled))
            UpdateBinaryOutputConfigs((BinaryOutputConfigModel)sender!);
    }

    private void UpdateBinaryOutputConfigs(BinaryOutputConfigModel configModel)
    {
        if (configModel.IsEnabled)
        {
            // Unlike binary inputs, a new output config gets no settings copied from existing
            // outputs.
            var newConfig = new BinaryOutputConfig(false, configModel.Index);
            // Counting the lower indices keeps the configs sorted by index: with configs 2 and 5,
            // enabling output 3 gives insertIndex 1 and the order 2, 3, 5.
            int insertIndex = TestSetConfig.BinaryOutputConfigs.Count(x => x.Index < newConfig.Index);
            TestSetConfig.BinaryOutputConfigs.Insert(insertIndex, newConfig);

            var newModel = BinaryOutputModels.Single(x => x.Index == newConfig.Index);
            // After the insert, exactly one pool signal is expected to use the new config; Single
            // throws otherwise.
            newModel.Signal = Root.SignalPool.BinaryOutputSignals.Single(x => x.Config.Equals(newConfig));
            newModel.RestoreName();
        }
        else
        {
            // Single requires exactly one config with this index, so disabling assumes the output
            // is currently configured.
            var oldConfig = TestSetConfig.BinaryOutputConfigs.Single(x => x.Index == configModel.Index);
            var oldConfigModel = BinaryOutputModels.Single(x => x.Signal is not null && x.Signal.Config.Equals(oldConfig));

            Root.SignalPool.BinaryOutputSignals.Remove(oldConfigModel.Signal!);
            // The name is backed up while Signal is still attached, mirroring RestoreName in the
            // enable branch.
            oldConfigModel.BackupName();
            oldConfigModel.Signal = null;
            TestSetConfig.BinaryOutputConfigs.Remove(oldConfig);
        }
    }

    #endregion

    #region Reset all Channels

    private async void ResetAll()
    {
        // Nothing is reset unless the user confirms the alert.
        if (!await ViewCore.DisplayAlert(Resources.ResetAllTitle, Resources.ResetAllTextBinaryOutputs, Resources.ResetAll, Resources.Cancel))
            return;

        foreach (var item in BinaryOutputModels)
        {
            // Disabling goes through OutputModelPropertyChanged, which removes the output's signal
            // and config.
            item.IsEnabled = false;
            item.ResetName();
        }
    }

    #endregion
}
