using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Presentation.Converters;

namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// Shows in the page header that the connected test set is in a safe state (interlock key, safe to wire); hidden in
/// every other state.
/// </summary>
public class SafetyIndicator : ContentView
{
    public SafetyIndicator()
    {
        var testSetService = DependencyService.Resolve<ITestSetService>();
        var label = new Label
        {
            TextColor = Colors.White,
            FontSize = 12,
            MaxLines = 2,
            VerticalOptions = LayoutOptions.Center,
            AutomationId = "safetyIndicator",
        };
        label.SetBinding(Label.TextProperty, new Binding(nameof(ITestSetService.SafetyState), source: testSetService,
            converter: AuxDCSafetyStateToTextConverter.Instance));
        SetBinding(IsVisibleProperty, new Binding(nameof(ITestSetService.SafetyState), source: testSetService,
            converter: SafetyStateIsSafeModeConverter.Instance) { FallbackValue = false, TargetNullValue = false });
        Content = label;
    }
}
