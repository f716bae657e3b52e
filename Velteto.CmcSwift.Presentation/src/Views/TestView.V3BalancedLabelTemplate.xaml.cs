/*
 * Builds a data template that shows one V3BalancedSetting as five stacked labels: its two names,
 * its line value, and the amplitude and phase of its V member.
 */
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    /// <summary>
    /// The factory runs once per displayed item, so each item gets its own labels.
    /// </summary>
    private static DataTemplate CreateV3BalancedSettingTemplate() => new(() =>
    {
        var vllName = new Label();
        vllName.SetBinding(Label.TextProperty, nameof(V3BalancedSetting.VllName));

        var vll = new Label();
        vll.SetBinding(Label.TextProperty, nameof(V3BalancedSetting.Vll));

        var vl1nName = new Label();
        vl1nName.SetBinding(Label.TextProperty, nameof(V3BalancedSetting.Vl1nName));

        var amplitude = new Label();
        // Dotted paths bind through the nested V object.
        amplitude.SetBinding(Label.TextProperty, "V.Amplitude");

        var phase = new Label();
        phase.SetBinding(Label.TextProperty, "V.Phase");

        // Children order sets the top-to-bottom display order.
        return new VerticalStackLayout
        {
            Children = { vllName, vll, vl1nName, amplitude, phase }
        };
    });
}
