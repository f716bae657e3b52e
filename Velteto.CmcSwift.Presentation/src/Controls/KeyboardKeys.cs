/*
 * Builds the fixed set of on-screen keyboard keys once, in a static list, and exposes each key by
 * a named property or by id. Keys 0 to 9, minus and the decimal separator enter text, and the rest
 * only act. Every property reads the same shared instance, so all callers see identical objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteto.CmcSwift.Presentation.Controls
{
    public static class KeyboardKeys
    {
        /// <summary>
        /// Each entry's list position equals its Id, and the named properties depend on that, so
        /// reordering or inserting a key would make them return the wrong key. The decimal
        /// separator is read from the current culture once, when the class initializes, so a later
        /// culture change does not update it. Keys 13, 15 and 16 have empty names, so they show
        /// their id as their label.
        /// </summary>
        private static readonly List<KeyboardKey> keysList = new List<KeyboardKey>()
        {
            new KeyboardKey(0, "", isValueKey: true),
            new KeyboardKey(1, "", isValueKey: true),
            new KeyboardKey(2, "", isValueKey: true),
            new KeyboardKey(3, "", isValueKey: true),
            new KeyboardKey(4, "", isValueKey: true),
            new KeyboardKey(5, "", isValueKey: true),
            new KeyboardKey(6, "", isValueKey: true),
            new KeyboardKey(7, "", isValueKey: true),
            new KeyboardKey(8, "", isValueKey: true),
            new KeyboardKey(9, "", isValueKey: true),
            new KeyboardKey(10, "-", isValueKey: true),
            new KeyboardKey(11, displayName: System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, isValueKey: true),
            new KeyboardKey(12, "Next", isValueKey: false),
            new KeyboardKey(13, "", isValueKey: false),
            new KeyboardKey(14, "Esc", isValueKey: false),
            new KeyboardKey(15, "", isValueKey: false),
            new KeyboardKey(16, "", isValueKey: false),
            new KeyboardKey(17, "Confirm", isValueKey: false),
            new KeyboardKey(18, "Close", isValueKey: false),
        };

        public static KeyboardKey Key0 => keysList[0];

        public static KeyboardKey Key1 => keysList[1];

        public static KeyboardKey Key2 => keysList[2];

        public static KeyboardKey Key3 => keysList[3];

        public static KeyboardKey Key4 => keysList[4];

        public static KeyboardKey Key5 => keysList[5];

        public static KeyboardKey Key6 => keysList[6];

        public static KeyboardKey Key7 => keysList[7];

        public static KeyboardKey Key8 => keysList[8];

        public static KeyboardKey Key9 => keysList[9];

        public static KeyboardKey KeyMinus => keysList[10];

        public static KeyboardKey KeyComma => keysList[11];

        public static KeyboardKey KeyNext => keysList[12];

        public static KeyboardKey KeyBackspace => keysList[13];

        public static KeyboardKey KeyEsc => keysList[14];

        public static KeyboardKey KeyUp => keysList[15];

        public static KeyboardKey KeyDown => keysList[16];

        public static KeyboardKey KeyConfirm => keysList[17];

        public static KeyboardKey KeyClose => keysList[18];

        /// <summary>
        /// Single throws InvalidOperationException when no key has the id, so ids outside 0 to 18
        /// throw rather than return null.
        /// </summary>
        public static KeyboardKey GetKey(int id)
        {
            return keysList.Single(x => x.Id == id);
        }
    }
}
