/*
 * Adds bindable appearance properties to OButton for a button that shows a font glyph and a text.
 * The properties cover the glyph and its font family, the text and its font family, a foreground
 * color and the horizontal text alignment. The class only declares and stores these values and
 * applies none of them itself, so whatever renders the button has to bind to them to take effect.
 */
namespace Velteto.Maui.Controls;

using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

public class OFontImageButton : OButton
{
    /// <summary>
    /// Glyph, Text and both font family properties have no default value, so they start as null.
    /// </summary>
    public static readonly BindableProperty GlyphProperty =
        BindableProperty.Create(
            nameof(Glyph),
            typeof(string),
            typeof(OFontImageButton));

    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(
            nameof(Text),
            typeof(string),
            typeof(OFontImageButton));

    /// <summary>
    /// Defaults to black when not set.
    /// </summary>
    public static readonly BindableProperty ForegroundColorProperty =
        BindableProperty.Create(
            nameof(ForegroundColor),
            typeof(Color),
            typeof(OFontImageButton),
            Colors.Black);

    public static readonly BindableProperty FontFamilyProperty =
        BindableProperty.Create(
            nameof(FontFamily),
            typeof(string),
            typeof(OFontImageButton));

    /// <summary>
    /// A separate font family for the glyph, so the glyph and the text can use different fonts.
    /// </summary>
    public static readonly BindableProperty GlyphFontFamilyProperty =
        BindableProperty.Create(
            nameof(GlyphFontFamily),
            typeof(string),
            typeof(OFontImageButton));

    /// <summary>
    /// Defaults to Start, unlike the other properties, which have no default.
    /// </summary>
    public static readonly BindableProperty HorizontalTextAlignmentProperty =
        BindableProperty.Create(
            nameof(HorizontalTextAlignment),
            typeof(TextAlignment),
            typeof(OFontImageButton),
            TextAlignment.Start);

    public string? Glyph
    {
        get => (string?)GetValue(GlyphProperty);
        set => SetValue(GlyphProperty, value);
    }

    public string? Text
    {
        get => (string?)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Color ForegroundColor
    {
        get => (Color)GetValue(ForegroundColorProperty);
        set => SetValue(ForegroundColorProperty, value);
    }

    public string? FontFamily
    {
        get => (string?)GetValue(FontFamilyProperty);
        set => SetValue(FontFamilyProperty, value);
    }

    public string? GlyphFontFamily
    {
        get => (string?)GetValue(GlyphFontFamilyProperty);
        set => SetValue(GlyphFontFamilyProperty, value);
    }

    public TextAlignment HorizontalTextAlignment
    {
        get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
        set => SetValue(HorizontalTextAlignmentProperty, value);
    }
}
