namespace Velteto.CmcSwift.Presentation.Controls;

/// <summary>
/// A picture given by its file name (the vector drawings of the app's resources); the zoom
/// settings enlarge and shift it around its centre. A file that is not there shows nothing.
/// </summary>
public class SvgImage : Image
{
    public static readonly BindableProperty ZoomSettingsProperty = BindableProperty.Create(nameof(ZoomSettings),
        typeof(ZoomSettings), typeof(SvgImage), null, propertyChanged: ZoomSettingsChanged);

    public ZoomSettings? ZoomSettings
    {
        get => (ZoomSettings?)GetValue(ZoomSettingsProperty);
        set => SetValue(ZoomSettingsProperty, value);
    }

    private static void ZoomSettingsChanged(BindableObject bindable, object? oldValue, object? newValue)
    {
        var image = (SvgImage)bindable;
        var settings = (ZoomSettings?)newValue ?? new ZoomSettings();
        image.Scale = settings.ZoomInScale;
        image.TranslationX = settings.OffsetX;
        image.TranslationY = settings.OffsetY;
    }
}
