/*
 * Pairs each font alias with its font file name, for the icon font and two Roboto weights, so
 * every place that uses these fonts shares one spelling.
 */
namespace Velteto.Maui.Controls;

public static class OFonts
{
    public static readonly string Icons = "MauiControlsIcons";
    public static readonly string IconsFileName = "MauiControlsIcons.otf";
    public static readonly string RobotoRegular = "Roboto-Regular";
    public static readonly string RobotoRegularFileName = "Roboto-Regular.ttf";
    public static readonly string RobotoMedium = "Roboto-Medium";
    public static readonly string RobotoMediumFileName = "Roboto-Medium.ttf";
}
