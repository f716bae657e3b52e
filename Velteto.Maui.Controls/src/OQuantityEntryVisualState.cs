/*
 * Visual states of a quantity entry, with Normal as the default value 0.
 */
namespace Velteto.Maui.Controls;

public enum OQuantityEntryVisualState
{
    Normal,
    Disabled,
    Focused,
    Invalid
}
