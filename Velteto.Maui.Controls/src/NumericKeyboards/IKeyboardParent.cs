/*
 * Receives key presses and numeric values sent by a custom keyboard.
 */
namespace Velteto.Maui.Controls.NumericKeyboards;

internal interface IKeyboardParent
{
    void KeyboardActionKeyPressed(KeyboardKey key);
    void TryCommitValue(double value);
}
