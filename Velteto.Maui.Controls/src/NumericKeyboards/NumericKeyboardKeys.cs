/*
 * Holds the single set of keypad keys and exposes each one by name or, for digits, by number.
 * Digits sit at indexes 0 to 9 in numeric order, followed by the culture's minus sign and decimal
 * separator and then seven action keys that have no character, only display text.
 */
using System.Globalization;

namespace Velteto.Maui.Controls.NumericKeyboards;

internal static class NumericKeyboardKeys
{
    /// <summary>
    /// Static initialisation reads CurrentCulture once, on the first use of this type, so a later
    /// culture change does not alter the minus or separator keys.
    /// </summary>
    private static readonly KeyboardKey[] keys = new KeyboardKey[]
    {
        new("0", null, nameof(Key0)),
        new("1", null, nameof(Key1)),
        new("2", null, nameof(Key2)),
        new("3", null, nameof(Key3)),
        new("4", null, nameof(Key4)),
        new("5", null, nameof(Key5)),
        new("6", null, nameof(Key6)),
        new("7", null, nameof(Key7)),
        new("8", null, nameof(Key8)),
        new("9", null, nameof(Key9)),
        new(CultureInfo.CurrentCulture.NumberFormat.NegativeSign, null, nameof(KeyMinus)),
        new(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, null, nameof(KeyComma)),
        new(null, "Next", nameof(KeyNext)),
        new(null, "Backspace", nameof(KeyBackspace)),
        new(null, "Esc", nameof(KeyEsc)),
        new(null, "Up", nameof(KeyUp)),
        new(null, "Down", nameof(KeyDown)),
        new(null, "Confirm", nameof(KeyConfirm)),
        new(null, "Close", nameof(KeyClose)),
    };


    public static KeyboardKey Key0 => keys[0];
    public static KeyboardKey Key1 => keys[1];
    public static KeyboardKey Key2 => keys[2];
    public static KeyboardKey Key3 => keys[3];
    public static KeyboardKey Key4 => keys[4];
    public static KeyboardKey Key5 => keys[5];
    public static KeyboardKey Key6 => keys[6];
    public static KeyboardKey Key7 => keys[7];
    public static KeyboardKey Key8 => keys[8];
    public static KeyboardKey Key9 => keys[9];
    public static KeyboardKey KeyMinus => keys[10];
    public static KeyboardKey KeyComma => keys[11];
    public static KeyboardKey KeyNext => keys[12];
    public static KeyboardKey KeyBackspace => keys[13];
    public static KeyboardKey KeyEsc => keys[14];
    public static KeyboardKey KeyUp => keys[15];
    public static KeyboardKey KeyDown => keys[16];
    public static KeyboardKey KeyConfirm => keys[17];
    public static KeyboardKey KeyClose => keys[18];

    /// <summary>
    /// Works because index equals digit: GetKey(7) returns keys[7], whose character is "7". Values
    /// below 0 or above 9 throw instead of returning the sign or action keys stored at index 10 and
    /// above.
    /// </summary>
    public static KeyboardKey GetKey(int number)
    {
        if (number is < 0 or > 9)
            throw new ArgumentOutOfRangeException(nameof(number), $"{nameof(number)} must be in the range of [0 .. 9]");

        return keys[number];
    }
}
