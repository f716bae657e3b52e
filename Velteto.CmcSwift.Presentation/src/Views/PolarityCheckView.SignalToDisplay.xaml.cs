using System.Waf.Applications;
using Velteto.CmcSwift.Applications.DataModels;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Applications.ViewModels;
using Velteto.CmcSwift.Presentation.Controls;
using Microsoft.Maui.Controls;
using Velteto.CmcSwift.Applications.Services;

namespace Velteto.CmcSwift.Presentation.Views;
/// <summary>
/// Interaction logic for PolarityCheckView.xaml
/// </summary>
public partial class PolarityCheckView : ExecutionContentPage, IPolarityCheckView
{
    /// <summary>
    /// Static so XAML can reach it through x:Static; one converter instance is shared by every
    /// bound element on this page.
    /// </summary>
    public static IValueConverter SignalToDisplay { get; } = new SignalToDisplayConverter();

    private class SignalToDisplayConverter : Velteto.Maui.Controls.Converters.DisplayItemBaseConverter
    {
        /// <summary>
        /// The picker's signals show as DisplayHelper writes them, e.g. "V (V1-3)"; anything else
        /// shows nothing.
        /// </summary>
        public override object? Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo? culture)
            => value is AnalogOutputSignalModel model ? model.Signal.ToDisplay() : null;
    }
    /// <summary>
    /// Explicit implementation routes the view interface's BindingContext to the MAUI page
    /// property.
    /// </summary>
    object System.Waf.Applications.IView.BindingContext
    {
        get { return BindingContext; }
        set { BindingContext = value; }
    }
}
