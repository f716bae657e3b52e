/*
 * Presents the test's voltage and current analog outputs, lets the user choose ratio setting modes
 * and shows the wiring image for one selected output. Root must be assigned before initialization,
 * since OnInitialize reads its signal pool and test set configuration. It builds lists that stay
 * in sync with the pool. Each list entry wraps a signal together with the output configurations it
 * may use as neutral. Tapping outputs moves a single selection, which decides whether a wiring
 * image or the default front panel is shown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Waf.Applications;
using System.Waf.Foundation;
using System.Windows.Input;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.ViewModels;

/// <summary>
/// AnalogOutputs view model class
/// </summary>
public class AnalogOutputsViewModel : ViewModelCore<IAnalogOutputsView>
{
    /// <summary>
    /// Holds the model whose wiring image is shown; IndicateOutput sets its IsSelected flag and
    /// CloseWiringImage clears both the flag and this field.
    /// </summary>
    private AnalogOutputSignalModel selectedSignal;

    /// <summary>
    /// Standard constructor
    /// </summary>
    /// <param name="view">The analog outputs view.</param>
    public AnalogOutputsViewModel(IAnalogOutputsView view) : base(view, isSynchronized: false)
    {
        // These commands expect an AnalogOutputSignalModel as their command parameter; the
        // handlers cast it.
        IndicateOutputCommand = new DelegateCommand(IndicateOutput);
        SelectRatioCommand = new DelegateCommand(SelectRatio);
        SelectNRatioCommand = new DelegateCommand(SelectNRatio);
        CloseWiringImageCommand = new DelegateCommand(CloseWiringImage);
    }

    /// <summary>
    /// Root object of a test
    /// </summary>
    public DomainRoot Root { get; set; }

    /// <summary>
    /// List of voltage outputs
    /// </summary>
    public IReadOnlyObservableList<AnalogOutputSignalModel> VSignals { get; private set; }

    /// <summary>
    /// List of current outputs
    /// </summary>
    public IReadOnlyObservableList<AnalogOutputSignalModel> ISignals { get; private set; }

    /// <summary>
    /// Command to configure
    /// </summary>
    public ICommand ConfigureCommand { get; set; }

    /// <summary>
    /// Command to indicate an output
    /// </summary>
    public ICommand IndicateOutputCommand { get; }

    /// <summary>
    /// Lets the user choose the setting mode of the signal's Ratio.
    /// </summary>
    public ICommand SelectRatioCommand { get; }

    /// <summary>
    /// Same as SelectRatioCommand, but it changes the signal's NRatio.
    /// </summary>
    public ICommand SelectNRatioCommand { get; }

    /// <summary>
    /// Clears the selection and restores the default front panel.
    /// </summary>
    public ICommand CloseWiringImageCommand { get; }

    /// <summary>
    /// The currently selected analog output signal.
    /// </summary>
    public AnalogOutputSignalModel SelectedSignal
    {
        get => this.selectedSignal;
        private set => SetProperty(ref this.selectedSignal, value);
    }

    /// <inheritdoc />
    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Keeps VSignals in step with the pool's voltage signals, wrapping each signal with the
        // neutral candidates taken from the voltage output configurations.
        VSignals = new SynchronizingList<AnalogOutputSignalModel, VOutputSignal>(Root.SignalPool.VOutputSignals,
            x => new(x, GetAvailableNeutralSignals(x.Config, Root.TestSetConfig.VOutputConfigs)));

        // Same as VSignals, but built from the current output signals and the current output
        // configurations.
        ISignals = new SynchronizingList<AnalogOutputSignalModel, IOutputSignal>(Root.SignalPool.IOutputSignals,
            x => new(x, GetAvailableNeutralSignals(x.Config, Root.TestSetConfig.IOutputConfigs)));
    }

    /// <summary>
    /// Returns every configuration except the signal's own, except any configuration that has a
    /// ZeroConfig, and except the ZeroConfigs of other outputs that differ from the signal's own
    /// ZeroConfig. Example: configs A, B, C and D, where A and B both have ZeroConfig D, and the
    /// own config is A. Defaults are A and B; no meshed entries are added, because both zero
    /// configs equal A's. The result is C and D. Except also removes duplicates.
    /// </summary>
    private static IReadOnlyCollection<AnalogOutputConfig> GetAvailableNeutralSignals(AnalogOutputConfig ownConfig,
        IReadOnlyList<AnalogOutputConfig> outputConfigs)
    {
        var availableSignals = new List<AnalogOutputConfig> { ownConfig };

        var defaultSignals = outputConfigs
            .Where(c => c.ZeroConfig is not null)
            .ToArray();

        var meshedSignals = outputConfigs
            .Where(c => c.ZeroConfig is not null && c.ZeroConfig != ownConfig.ZeroConfig)
            .Select(x => x.ZeroConfig)
            .ToArray();

        availableSignals.AddRange(defaultSignals);
        availableSignals.AddRange(meshedSignals);

        return outputConfigs
            .Except(availableSignals)
            .ToArray();
    }

    private void SelectRatio(object parameter) => SelectRatioCore((AnalogOutputSignalModel)parameter, false);

    private void SelectNRatio(object parameter) => SelectRatioCore((AnalogOutputSignalModel)parameter, true);

    /// <summary>
    /// Maps each available mode to its localized name, shows those names in an action sheet and
    /// applies the chosen mode; two modes that localize to the same text would make Add throw.
    /// </summary>
    private async void SelectRatioCore(AnalogOutputSignalModel model, bool isN)
    {
        IAnalogOutputRatio ratio = isN ? model.Signal.NRatio : model.Signal.Ratio;

        var modesDictionary = new Dictionary<string, AnalogOutputRatioSettingMode>();
        foreach (var mode in ratio.AvailableSettingModes)
        {
            modesDictionary.Add(GetSettingModeNameLocalized(mode, model.Signal, model.Signal.SignalType), mode);
        }

        var actions = modesDictionary.Keys.ToArray();
        var selectedItem = await ViewCore.DisplayActionSheet(Resources.DialogTitleChooseRatioMode,
            Resources.Cancel, null, actions);
        // An empty answer, or any text that is not a mode name, leaves the ratio's setting mode
        // unchanged.
        if (!string.IsNullOrEmpty(selectedItem) && modesDictionary.TryGetValue(selectedItem, out AnalogOutputRatioSettingMode selectedRatioMode))
        {
            ratio.SettingMode = selectedRatioMode;
        }
    }

    private static string GetSettingModeNameLocalized(AnalogOutputRatioSettingMode mode, IAnalogOutputSignal signalModel, SignalType signalsType)
    {
        // The unit text comes from the currently active Volt unit for voltage outputs and the
        // active Ampere unit otherwise.
        var settingModeUnit = signalModel is VOutputSignal ? UnitDefinition<Volt>.Instance.Active.Text : UnitDefinition<Ampere>.Instance.Active.Text;
        switch (mode)
        {
            case AnalogOutputRatioSettingMode.XToX:
                // Voltage outputs use the kX-to-X ratio wording (kV to V); current outputs use
                // X-to-X.
                return string.Format(CultureInfo.CurrentCulture, signalsType == SignalType.V ? Resources.RatiokXToX : Resources.RatioXToX, settingModeUnit);

            case AnalogOutputRatioSettingMode.XSqrt3ToX3:
                return string.Format(CultureInfo.CurrentCulture, Resources.RatioXSqrt3ToX3, settingModeUnit);

            case AnalogOutputRatioSettingMode.XSqrt3ToXSqrt3:
                return string.Format(CultureInfo.CurrentCulture, Resources.RatioXSqrt3ToXSqrt3, settingModeUnit);

            case AnalogOutputRatioSettingMode.RatioAtSecNominal:
                return Resources.RatioAtSecNominal;

            // Any mode that has no display text throws instead of showing a blank entry.
            default:
                throw new NotImplementedException($"Enum {nameof(AnalogOutputRatioSettingMode)} not implemented!");
        }
    }

    /// <summary>
    /// A null parameter is ignored. The first tap selects a model; tapping the selected model again
    /// closes its image; tapping another model moves the IsSelected flag to it.
    /// </summary>
    private void IndicateOutput(object parameter)
    {
        if (parameter==null)
        {
            return;
        }

        var model = (AnalogOutputSignalModel)parameter;
        if (SelectedSignal == null)
        {
            SelectedSignal = model;
            SelectedSignal.IsSelected = true;
        }
        else
        {
            if (model == SelectedSignal)
            {
                CloseWiringImage();
                return;
            }

            if (SelectedSignal != model)
            {
                SelectedSignal.IsSelected = false;
                SelectedSignal = model;
                SelectedSignal.IsSelected = true;
            }
        }
        // Reached only after a new selection, so the image always matches SelectedSignal.
        ViewCore.ShowWringImage(SelectedSignal.Signal, Root.TestSetConfig.TestSet.TestSetType);
    }

    /// <summary>
    /// The default front panel is shown even when nothing was selected.
    /// </summary>
    public void CloseWiringImage()
    {
        if (SelectedSignal != null)
        {
            SelectedSignal.IsSelected = false;
            SelectedSignal = null;
        }

        ViewCore.ShowDefaultFrontPanel();
    }
}
