/*
 * Code-behind for the page that configures analog outputs. It keeps the view model from the first
 * binding context it receives and resizes the test set image whenever the page is laid out. It
 * hands the disappearing event to that view model and offers a static converter that shows an
 * analog output by its name.
 */
using Microsoft.Maui.Controls;

using Velteto.CmcSwift.Applications.Views;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Presentation.Properties;
using Velteto.Maui.Controls;
using Velteto.Maui.Controls.Converters;

namespace Velteto.CmcSwift.Presentation.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConfigureAnalogOutputsView : OContentPage, IConfigureAnalogOutputsView
{
    /// <summary>
    /// Upper limit for the image height: with a factor of 4, a page 1000 high gives min(250, 210) =
    /// 210, while a page 600 high gives 150.
    /// </summary>
    private readonly double maxImageHeight = 210;
    private readonly double heightFactor = 4;
    private Applications.ViewModels.ConfigureAnalogOutputsViewModel? viewModel;

    public ConfigureAnalogOutputsView()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Gets the converter that displays an <see cref="AnalogOutputInfo"/> by its name.
    /// </summary>
    public static IValueConverter AnalogOutputInfoToDisplay { get; } = new AnalogOutputInfoToDisplayConverter();

    /// <inheritdoc />
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();
        // Only the first non-null binding context is kept, and later changes are ignored.
        if (this.viewModel is not null)
        {
            return;
        }

        // A binding context of another type makes this cast throw InvalidCastException.
        this.viewModel = (Applications.ViewModels.ConfigureAnalogOutputsViewModel)this.BindingContext;
    }

    /// <inheritdoc />
    protected override void OnSizeAllocated(double width, double height)
    {
        base.OnSizeAllocated(width, height);
        // Reads the page's Height property rather than the height argument.
        var newImageHeight = Math.Min(this.Height / this.heightFactor, this.maxImageHeight);
        this.testSetImageControl.HeightRequest = newImageHeight;
    }

    /// <inheritdoc />
    protected override void OnDisappearing()
    {
        // Relies on OnBindingContextChanged having already stored the view model, and runs before
        // the base handler.
        this.viewModel.ViewDisappearing();
        base.OnDisappearing();
    }

    /// <summary>
    /// Updates the visibility of the configuration images of the test set image control.
    /// </summary>
    public void UpdateTuplesVisibility() =>
        this.testSetImageControl.UpdateConfigImagesVisibility();

    /// <summary>
    /// A private converter to convert a <see cref="AnalogOutputInfo"/> to display.
    /// </summary>
    private class AnalogOutputInfoToDisplayConverter : DisplayItemBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            var converted = value as AnalogOutputInfo;
            // Null and values of any other type both display as null.
            if (converted is null)
            {
                return null;
            }

            return converted.Name;
        }
    }
}
