/*
 * Supplies the test page with converters that turn analog-output setting modes and fault types
 * into display values, a read-only landscape-layout flag that bindings can observe, and helpers
 * that show or hide two header elements. Each converter returns null for any value of the wrong
 * type, so such a binding shows nothing instead of failing.
 */
using Microsoft.Maui.Controls.Shapes;
using System.Runtime.CompilerServices;

using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSequence;
using Velteto.CmcSwift.Presentation.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

public partial class TestView : ExecutionContentPage, ITestView
{
    public static IValueConverter SettingModeToDisplay { get; } = new SettingModeToDisplayConverter();

    /// <summary>
    /// Null input or any value that is not an AnalogOutputSystemSettingMode yields null; otherwise
    /// the mode's ToDisplay result is returned.
    /// </summary>
    private class SettingModeToDisplayConverter : DisplayItemBaseConverter
    {
        public override object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo? culture)

            => !(value is AnalogOutputSystemSettingMode mode)
                ? null
                : mode.ToDisplay();
    }

    public static IValueConverter FaultTypeToDisplay { get; } = new FaultTypeToDisplayConverter();

    /// <summary>
    /// Same pattern as the setting-mode converter, applied to FaultType values.
    /// </summary>
    private class FaultTypeToDisplayConverter : DisplayItemBaseConverter
    {
        public override object Convert(
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo? culture)

            => !(value is FaultType type)
                ? null
                : type.ToDisplay();
    }

    /// <summary>
    /// Forwards to the page's own BindingContext, so a view model assigned through the IView
    /// interface drives this page's bindings.
    /// </summary>
    object System.Waf.Applications.IView.BindingContext
    {
        get => base.BindingContext;
        set => base.BindingContext = value;
    }

    /// <summary>
    /// Keeping the key private means only this class can set the value, while bindings read it
    /// through IsLandscapeLayoutProperty; it starts as false.
    /// </summary>
    private readonly static BindablePropertyKey IsLandscapeLayoutPropertyKey
        = BindableProperty.CreateReadOnly(
            "IsLandscapeLayout",
            typeof(bool),
            typeof(TestView),
            false);
    
    public static readonly BindableProperty IsLandscapeLayoutProperty
        = IsLandscapeLayoutPropertyKey.BindableProperty;

    private void ShowPrimarySecondaryLabels() => this.primSecHeader.IsVisible = true;
    private void HidePrimarySecondaryLabels() => this.primSecHeader.IsVisible = false;

    private void ShowStatesHeader() => this.statesHeader.IsVisible = true;
    private void HideStatesHeader() => this.statesHeader.IsVisible = false;
}
