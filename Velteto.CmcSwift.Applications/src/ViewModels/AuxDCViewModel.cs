/*
 * Lets the user pick an auxiliary DC voltage from a fixed preset list and writes the choice into
 * the test set configuration. While the view is shown, the view model listens to the test set
 * service. Losing the connection navigates back, and a change of the aux DC state re-evaluates
 * whether the preset command may run.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Waf.Applications;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using ITestSetService = Velteto.CmcSwift.Applications.Services.ITestSetService;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class AuxDCViewModel : ViewModelCore<IAuxDCView>
{
    private readonly INavigationService navigationService;
    private readonly DelegateCommand selectAuxDCPresetCommand;
    /// <summary>
    /// Preset voltages in volts. Each one becomes an action sheet entry such as "48 V".
    /// </summary>
    private static readonly double[] presetList = [24, 48, 60, 110, 220, 264];

    public AuxDCViewModel(IAuxDCView view, INavigationService navigationService) : base(view, false)
    {
        this.navigationService = navigationService;
        selectAuxDCPresetCommand =
            new DelegateCommand(SelectPreset, CanSelectPreset);
    }

    public required ITestSetService TestSetService { get; init; }

    public required IExecutionService ExecutionService { get; init; }

    public System.Windows.Input.ICommand SelectAuxDCPresetCommand => selectAuxDCPresetCommand;

    public TestSetConfig TestSetConfig { get; internal set; }

    #region ViewBehaviors

    public void ViewAppearing()
    {
        // Must be paired with ViewDisappearing, because each call attaches one more handler.
        TestSetService.PropertyChanged += TestSetServiceOnPropertyChanged;
    }

    public void ViewDisappearing()
    {
        TestSetService.PropertyChanged -= TestSetServiceOnPropertyChanged;
    }

    private void TestSetServiceOnPropertyChanged(
        object? sender,
        System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(TestSetService.IsConnected))
        {
            if (TestSetService.IsConnected is false)
            {
                navigationService.NavigateBack();
            }
        }
        else if (e.PropertyName == nameof(TestSetService.AuxDCState))
        {
            // Makes bound controls query CanSelectPreset again, so the command's enabled state
            // follows the new aux DC state.
            selectAuxDCPresetCommand.RaiseCanExecuteChanged();
        }
    }
    #endregion

    #region PresetWorkaround

    private bool CanSelectPreset()
    {
        // True when the state is null or IsEnabled is false or null, so presets can only be chosen
        // while aux DC is not switched on.
        return TestSetService.AuxDCState?.IsEnabled is not true;
    }

    private async void SelectPreset()
    {
        var items = presetList.Select(
            x => string.Format(CultureInfo.CurrentCulture, "{0} {1}", x, "V")
        ).ToArray();

        var rString = await ViewCore.DisplayActionSheet(Resources.ChooseValue, Resources.Cancel, null, items);
        // The chosen text is turned back into a number: "48 V" loses its "V", is trimmed to "48"
        // and parses as 48. A null or empty result, or any text that does not parse as an integer,
        // leaves the voltage unchanged.
        if (!string.IsNullOrEmpty(rString) && double.TryParse(rString.Replace("V", "", StringComparison.CurrentCulture).Trim(), NumberStyles.Integer, CultureInfo.CurrentCulture, out double d))
        {
            this.TestSetConfig.AuxDCVoltage.Value = d;
        }
    }
    #endregion
}
