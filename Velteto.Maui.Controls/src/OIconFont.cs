/*
 * Names for single-character strings in the private-use range U+E901 to U+E913. The glyph each one
 * shows depends on which font renders it, so these constants only display as intended with a font
 * that defines those code points.
 */
namespace Velteto.Maui.Controls;

public static class OIconFont
{
    public const string Rect = "\ue901";
    public const string RectFilled = "\ue902";
    public const string Checked = "\ue903";
    public const string CircleFilled = "\ue904";
    public const string SwitchBar = "\ue905";
    public const string Next = "\ue906";
    public const string ShowPassword = "\ue907";
    public const string HidePassword = "\ue908";
    public const string DropDown = "\ue909";
    public const string Exclamation = "\ue90a";
    public const string NextBig = "\ue90b";
    public const string Close = "\ue90c";
    public const string BackBig = "\ue90d";
    public const string BackspaceKey = "\ue90e";
    public const string ConfirmKey = "\ue90f";
    public const string CloseKey = "\ue910";
    public const string NextKey = "\ue911";
    public const string DownKey = "\ue912";
    public const string UpKey = "\ue913";
}
