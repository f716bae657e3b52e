#if MAUI
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    // Bindings of a power output row: name, P, editable per-unit label, Q, S and phi.

    private static Binding CreatePowerNameBinding() =>
        new(nameof(PowerOutputItem.PowerName), BindingMode.OneWay);

    private static Binding CreateActivePowerBinding() =>
        new("Value.P.FullDisplayText", BindingMode.OneWay);

    private static Binding CreatePerUnitPlusLabelBinding() =>
        new(nameof(PowerOutputItem.PerUnitPlusLabel), BindingMode.TwoWay);

    private static Binding CreateReactivePowerBinding() =>
        new("Value.Q.FullDisplayText", BindingMode.OneWay);

    private static Binding CreateApparentPowerBinding() =>
        new("Value.S.FullDisplayText", BindingMode.OneWay);

    private static Binding CreatePhiBinding() =>
        new("Value.Phi.FullDisplayText", BindingMode.OneWay);
}
#endif // MAUI
