using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

/// <summary>
/// The binary inputs: each input on or off, its name, contact type, nominal voltage and whether it triggers; reset, set all
/// and the debounce/deglitch times are reached from here.
/// </summary>
public partial class BinaryInputsView : OContentPage, IBinaryInputsView
{
    public BinaryInputsView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Shows a <see cref="BinaryContactType"/> by its display name (also used by SetAllBinaryInputsView).
    /// </summary>
    public static IValueConverter ContactTypeToDisplay { get; } = new ContactTypeToDisplayConverter();

    Task<bool> IBinaryInputsView.DisplayAlert(string title, string message, string accept, string cancel) => DisplayAlert(title, message, accept, cancel);

    object System.Waf.Applications.IView.BindingContext { get => BindingContext; set => BindingContext = value; }

    private class ContactTypeToDisplayConverter : DisplayItemBaseConverter
    {
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo? culture)
        {
            return value is BinaryContactType contactType ? contactType.ToDisplay() : null;
        }
    }
}
