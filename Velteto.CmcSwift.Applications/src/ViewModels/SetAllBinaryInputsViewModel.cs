/*
 * Lets the user pick one contact type and nominal voltage and apply them to every binary input at
 * once, then navigates back. The voltage's allowed range follows the contact type and the test
 * set's capability, and it is updated at initialization and whenever the type changes. Root must
 * therefore be set before either step, since both read its test set configuration.
 * InitializeDefaultValue seeds both values from the enabled inputs, and SetAll also stores them as
 * the service's new defaults.
 */
using System.ComponentModel;
using System.Waf.Applications;
using System.Waf.Foundation;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.Roots;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Applications.ViewModels;

public class SetAllBinaryInputsViewModel : ViewModelCore<ISetAllBinaryInputsView>
{
    private readonly INavigationService navigationService;
    private BinaryContactType binaryContactType;

    public SetAllBinaryInputsViewModel(ISetAllBinaryInputsView view, INavigationService navigationService) : base(view)
    {
        this.navigationService = navigationService;
        SetAllCommand = new AsyncDelegateCommand(SetAll);
        // Starts at the default voltage; its range is set later in OnInitialize, once Root is
        // available.
        NominalVoltage = new Quantity<Volt>(BinaryInputConfig.DefaultNominalVoltage);
        // Any voltage change refreshes the command's enabled state.
        NominalVoltage.PropertyChanged += NominalVoltageOnPropertyChanged;
    }

    public required IBinaryInputsService BinaryInputsService { get; init; }
    public AsyncDelegateCommand SetAllCommand { get; }

    public BinaryContactType BinaryContactType
    {
        get => binaryContactType;
        set
        {
            // Narrows or widens the voltage range to suit the new contact type.
            if (SetProperty(ref binaryContactType, value)) { BinaryInputConfig.UpdateNominalVoltageRange(NominalVoltage, BinaryContactType, TestSetConfig.Capability); }
        }
    }

    public Quantity<Volt> NominalVoltage { get; }
    public DomainRoot Root { get; set; } = null!;
    public TestSetConfig TestSetConfig => Root.TestSetConfig;

    protected override void OnInitialize()
    {
        base.OnInitialize();
        BinaryInputConfig.UpdateNominalVoltageRange(NominalVoltage, BinaryContactType, TestSetConfig.Capability);
    }

    public void InitializeDefaultValue()
    {
        // The order of the service's list decides which input supplies the defaults.
        var firstEnabledModel = BinaryInputsService.BinaryInputModels.FirstOrDefault(x => x.IsEnabled);
        // The contact type comes from the first enabled input, even when that input's type is
        // dry.
        BinaryContactType = firstEnabledModel is not null
            ? firstEnabledModel.Signal.Config.BinaryContactType
            : BinaryInputConfig.DefaultBinaryContactType;
        // The voltage comes from the first enabled input whose type is not dry, since inputs of
        // type dry have no meaningful voltage; otherwise the default applies.
        firstEnabledModel = BinaryInputsService.BinaryInputModels.FirstOrDefault(x => x.IsEnabled && x.Signal.Config.BinaryContactType != BinaryContactType.Dry);
        // With enabled inputs of type dry and then another type at 24, the type becomes dry and
        // the voltage becomes 24.
        NominalVoltage.Value = firstEnabledModel is not null
            ? firstEnabledModel.Signal.Config.NominalVoltage.Value
            : BinaryInputConfig.DefaultNominalVoltage;
        SetAllCommand.RaiseCanExecuteChanged();
    }

    private Task SetAll()
    {
        // Stored as the service's defaults before the inputs themselves are changed.
        BinaryInputsService.NewDefaultBinaryContactType = BinaryContactType;
        BinaryInputsService.NewDefaultNominalVoltage = NominalVoltage.Value;

        foreach (var model in BinaryInputsService.BinaryInputModels)
        {
            // Models without a signal have no configuration to change, so they are skipped.
            if (model.Signal is null) { continue; }
            model.Signal.Config.BinaryContactType = BinaryContactType;
            // With type dry only the contact type is changed and each input keeps its own
            // voltage.
            if (BinaryContactType != BinaryContactType.Dry) { model.Signal.Config.NominalVoltage.Value = NominalVoltage.Value; }
        }

        // Returns to the previous page after all inputs are updated.
        return navigationService.NavigateBack();
    }

    private void NominalVoltageOnPropertyChanged(object? sender, PropertyChangedEventArgs e) => SetAllCommand.RaiseCanExecuteChanged();
}
