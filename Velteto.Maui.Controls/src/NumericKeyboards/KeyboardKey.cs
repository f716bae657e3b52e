/*
 * Immutable key description whose display text falls back to the key's character.
 */
namespace Velteto.Maui.Controls.NumericKeyboards;

internal sealed record KeyboardKey(string Char, string DisplayText, string AutomationId)
{
    public string DisplayText { get; } = DisplayText ?? Char;
}
