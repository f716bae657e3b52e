/*
 * Keeps one BinaryInputConfigModel for each binary input the test set offers, in step with
 * TestSetConfig.BinaryInputConfigs and the binary input signals in Root.SignalPool. Toggling a
 * model's IsEnabled inserts or removes the matching config and signal. Removing a config from the
 * collection elsewhere switches its model off. The input count and whether AC contact type is
 * offered come from the test set capability and are refreshed when the test set changes. Root has
 * to be set before TestSetConfig, because assigning the config can build the models from the
 * signal pool.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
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

public class BinaryInputsViewModel : ViewModelCore<IBinaryInputsView>, IBinaryInputsService
{
    /// <summary>
    /// Assigned only once through TestSetConfig; the getter assumes it has been set.
    /// </summary>
    private TestSetConfig? testSetConfig;
    private int binaryInputsCount;
    private bool supportsBinaryAC;
    private IReadOnlyList<BinaryInputConfigModel> binaryInputModels = [];
    private IReadOnlyList<BinaryContactType> availableContactTypes = [];

    public BinaryInputsViewModel(IBinaryInputsView view) : base(view, false)
    {
        ResetCommand = new DelegateCommand(ResetAll);
        // These defaults are used for the first enabled input, when no other input config exists
        // to copy settings from.
        NewDefaultBinaryContactType = BinaryInputConfig.DefaultBinaryContactType;
        NewDefaultNominalVoltage = BinaryInputConfig.DefaultNominalVoltage;
        // SupportsBinaryAC is still false here, so this yields only Wet and Dry.
        UpdateAvailableContactTypes();
    }

    public System.Windows.Input.ICommand ResetCommand { get; }
    public System.Windows.Input.ICommand? ShowSetAllCommand { get; set; }
    public System.Windows.Input.ICommand? ShowDebounceDeglitchCommand { get; set; }

    public DomainRoot Root { get; set; }

    public TestSetConfig TestSetConfig
    {
        get => testSetConfig!;
        set
        {
            // Guards the single assignment; the handlers attached below are not removed anywhere
            // in this class.
            if (testSetConfig is not null)
                throw new InvalidOperationException("Already set.");

            testSetConfig = value;

            testSetConfig.PropertyChanged += TestSetConfigPropertyChanged;
            testSetConfig.BinaryInputConfigs.CollectionChanged += BinaryInputConfigsCollectionChanged;

            BinaryInputsCount = TestSetCapability.GetCapability(testSetConfig.TestSet).BinaryInputsCount;
            SupportsBinaryAC = TestSetCapability.GetCapability(testSetConfig.TestSet).SupportsBinaryInputAC;
        }
    }

    public int BinaryInputsCount
    {
        get => binaryInputsCount;
        set
        {
            if (!SetProperty(ref binaryInputsCount, value))
                return;

            // Runs only when the count actually changed, which rebuilds the whole model list.
            UpdateNumberOfSignalModels();
        }
    }

    public bool SupportsBinaryAC
    {
        get { return supportsBinaryAC; }
        set { SetProperty(ref supportsBinaryAC, value); }
    }

    public double NewDefaultNominalVoltage { get; set; }

    public BinaryContactType NewDefaultBinaryContactType { get; set; }

    public IReadOnlyList<BinaryInputConfigModel> BinaryInputModels
    {
        get { return binaryInputModels; }
        private set
        {
            // Keeps the old list so its handlers can be detached after the swap. Assigning the
            // same list changes no handlers.
            var oldValue = binaryInputModels;
            if (SetProperty(ref binaryInputModels, value))
            {
                foreach (var item in oldValue)
                    item.PropertyChanged -= InputModelPropertyChanged;

                foreach (var item in binaryInputModels)
                    item.PropertyChanged += InputModelPropertyChanged;
            }
        }
    }

    public IReadOnlyList<BinaryContactType> AvailableContactTypes
    {
        get { return availableContactTypes; }
        private set { SetProperty(ref availableContactTypes, value); }
    }

    private void UpdateNumberOfSignalModels()
    {
        // Skips the rebuild when the list already holds one model per input.
        if (BinaryInputModels.Count == BinaryInputsCount)
            return;

        var tempList = new List<BinaryInputConfigModel>();
        // Inputs are numbered from 1. Each model is linked to the pool signal whose config has
        // that index and is enabled exactly when such a signal exists. SingleOrDefault throws if
        // two signals share an index.
        for (int i = 1; i <= BinaryInputsCount; i++)
        {
            var matchingSignal = Root.SignalPool.BinaryInputSignals
                .SingleOrDefault(x => x.Config.Index == i);

            tempList.Add(new BinaryInputConfigModel(i, matchingSignal is not null, matchingSignal));
        }

        BinaryInputModels = tempList;
    }

    #region Sync with Signal Config

    private void TestSetConfigPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TestSetConfig.TestSet))
        {
            BinaryInputsCount = TestSetCapability.GetCapability(testSetConfig!.TestSet).BinaryInputsCount;
            SupportsBinaryAC = TestSetCapability.GetCapability(testSetConfig!.TestSet).SupportsBinaryInputAC;
        }
    }

    private void BinaryInputConfigsCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        foreach (var item in BinaryInputModels)
        {
            // Switches off each model whose signal's config is no longer in the collection, so the
            // table matches the config.
            if (item.Signal?.Config is not null && !TestSetConfig.BinaryInputConfigs.Contains(item.Signal.Config))
                item.IsEnabled = false;
        }
    }

    private void InputModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(BinaryInputConfigModel.IsEnabled))
            UpdateBinaryInputConfigs((BinaryInputConfigModel)sender!);
    }

    // the model in BinaryInputModels and the object in TestSetConfig.BinaryInputConfigs have to be in the same order
    // so that automatic Switching binding in the table works
    private void UpdateBinaryInputConfigs(BinaryInputConfigModel configModel)
    {
        if (configModel.IsEnabled)
        {
            var newConfig = new BinaryInputConfig(false, configModel.Index);

            // ToArray snapshots the configs before the insert, so the new config is not among the
            // candidates. FirstOrDefault then takes the one with the lowest index.
            var previousConfigs = TestSetConfig.BinaryInputConfigs.ToArray()
                .OrderBy(x => x.Index);
            var nextConfig = previousConfigs.FirstOrDefault();


            // Counting the lower indices keeps the collection sorted: with configs 1, 3 and 4,
            // enabling input 2 gives insertIndex 1 and the order 1, 2, 3, 4.
            int insertIndex = TestSetConfig.BinaryInputConfigs.Count(x => x.Index < newConfig.Index);
            TestSetConfig.BinaryInputConfigs.Insert(insertIndex, newConfig);

            // The new input copies contact type and nominal voltage from the lowest-indexed
            // existing config, or takes the NewDefault values when it is the first input.
            if (nextConfig is null)
            {
                newConfig.BinaryContactType = NewDefaultBinaryContactType;
                newConfig.NominalVoltage.Value = NewDefaultNominalVoltage;
            }
            else
            {
                newConfig.BinaryContactType = nextConfig.BinaryContactType;
                newConfig.NominalVoltage.Value = nextConfig.NominalVoltage.Value;
            }

            var newModel = BinaryInputModels.Single(x => x.Index == newConfig.Index);
            // After the insert, exactly one pool signal is expected to use the new config; Single
            // throws otherwise. RestoreName runs once the signal is attached, mirroring BackupName
            // below.
            newModel.Signal = Root.SignalPool.BinaryInputSignals.Single(x => x.Config.Equals(newConfig));
            newModel.RestoreName();
        }
        else
        {
            // oldConfig is null when the config has already left the collection, for example after
            // it was removed elsewhere. In that case the given model is cleared directly and
            // nothing is removed from the collection.
            var oldConfig = TestSetConfig.BinaryInputConfigs.SingleOrDefault(x => x.Index == configModel.Index);

            var oldModel = oldConfig is null
                ? configModel
                : BinaryInputModels.Single(x => x.Signal is not null && x.Signal.Config.Equals(oldConfig));

            if (oldModel.Signal is not null)
                Root.SignalPool.BinaryInputSignals.Remove(oldModel.Signal);

            // The name is backed up while Signal is still set, before the signal is dropped.
            oldModel.BackupName();
            oldModel.Signal = null;

            if (oldConfig is not null)
                TestSetConfig.BinaryInputConfigs.Remove(oldConfig);
        }
    }


    #endregion

    #region Reset all Channels

    private async void ResetAll()
    {
        // Nothing is reset unless the user confirms the alert.
        if (!await ViewCore.DisplayAlert(Resources.ResetAllBinInputsTitle, Resources.ResetAllTextBinaryInputs, Resources.ResetAll, Resources.Cancel))
            return;

        foreach (var item in BinaryInputModels)
        {
            // Switching IsEnabled off is what removes this input's config and signal, through
            // InputModelPropertyChanged.
            item.IsEnabled = false;
            item.ResetName();
        }
    }

    #endregion

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);

        // Keeps the contact type choices in step with the AC capability.
        if (e.PropertyName == nameof(SupportsBinaryAC))
            UpdateAvailableContactTypes();
    }

    private void UpdateAvailableContactTypes()
    {
        var items = new List<BinaryContactType>()
        {
            BinaryContactType.Wet,
            BinaryContactType.Dry,
        };

        // AC is offered only when the test set supports AC binary inputs.
        if (SupportsBinaryAC)
            items.Add(BinaryContactType.AC);

        AvailableContactTypes = items;
    }
}
