/*
 * An Image whose source is a single FontImageSource that the control creates and keeps, so a font
 * glyph can be shown as an icon. Each change callback of a bindable property (glyph, font family,
 * color, size) copies the new value into that source. The constructor copies the color and size
 * once, because change callbacks do not run for default values. A color change briefly pins the
 * control to its current laid-out size and restores the earlier size requests after yielding once.
 */
namespace Velteto.Maui.Controls;

using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

public class OIcon : Image
{
    public static readonly BindableProperty GlyphProperty =
        BindableProperty.Create(
            nameof(Glyph),
            typeof(string),
            typeof(OIcon),
            propertyChanged: static (b, _, _) => ((OIcon)b).OnGlyphChanged());

    public static readonly BindableProperty FontFamilyProperty =
        BindableProperty.Create(
            nameof(FontFamily),
            typeof(string),
            typeof(OIcon),
            propertyChanged: static (b, _, _) => ((OIcon)b).OnFontFamilyChanged());

    public static readonly BindableProperty ColorProperty =
        BindableProperty.Create(
            nameof(Color),
            typeof(Color),
            typeof(OIcon),
            Colors.White,
            propertyChanged: static (b, _, _) => ((OIcon)b).OnColorChanged());

    public static readonly BindableProperty OverrideSizeProperty =
        BindableProperty.Create(
            nameof(OverrideSize),
            typeof(double),
            typeof(FontImageSource),
            40.0,
            propertyChanged: static (b, _, _) => ((OIcon)b).OnSizeChanged());

    /// <summary>
    /// Kept as a field and assigned once as Source, so later property changes update the same
    /// source object.
    /// </summary>
    private readonly FontImageSource fontImage = new();

    public OIcon()
    {
        fontImage.Color = Color;
        fontImage.Size = OverrideSize;
        Source = fontImage;
    }

    public string? Glyph
    {
        get => (string?)GetValue(GlyphProperty);
        set =>  SetValue(GlyphProperty, value);
    }

    public string? FontFamily
    {
        get => (string?)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }

    public Color? Color
    {
        get => (Color?)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    /// <summary>
    /// FontSizeConverter lets XAML give the size as a number or as a named font size; the default
    /// is 40.
    /// </summary>
    [TypeConverter(typeof(FontSizeConverter))]
    public double OverrideSize
    {
        get => (double)GetValue(OverrideSizeProperty);
        set => SetValue(OverrideSizeProperty, value);
    }

    private void OnGlyphChanged()
    {
        fontImage.Glyph = Glyph;
    }

    private void OnFontFamilyChanged()
    {
        fontImage.FontFamily = FontFamily;
    }

    private async void OnColorChanged()
    {
        // The size requests are saved so they can be restored; Width and Height are the current
        // laid-out size.
        var oldWidthRequest = WidthRequest;
        var oldHeightRequest = HeightRequest;

        var oldWidth = Width;
        var oldHeight = Height;

        var sizeAdjusted = false;
        // Example: with WidthRequest -1 (unset) and a laid-out width of 40, the values differ, so
        // the request becomes 40 until after the yield and then goes back to -1. When the requests
        // already equal the laid-out size, nothing is pinned or restored.
        if (WidthRequest != oldWidth || HeightRequest != oldHeight)
        {
            WidthRequest = oldWidth;
            HeightRequest = oldHeight;
            sizeAdjusted = true;
        }

        fontImage.Color = Color;

        if (sizeAdjusted)
        {
            // As an async void method, the rest runs after the yield without the property-changed
            // callback waiting for it.
            await Task.Yield();

            WidthRequest = oldWidthRequest;
            HeightRequest = oldHeightRequest;
        }
    }

    private void OnSizeChanged()
    {
        fontImage.Size = OverrideSize;
    }
}
