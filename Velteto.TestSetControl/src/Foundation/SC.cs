/*
 * Builds device command text and parses replies with the invariant culture, so numbers are
 * formatted and read the same way whatever the machine's locale. ParseResult splits a reply into
 * comma-separated fields, and the Parse helpers then convert those fields.
 */
using System;
using System.Globalization;

namespace Velteto.TestSetControl.Foundation
{
    
    internal static class SC
    {

        public static string Format(string command, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, command, args);
        }

        public static string ToString(int value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string Cmd(FormattableString command)
        {
            return command.ToString(CultureInfo.InvariantCulture);
        }

        public static string[] ParseResult(string result)
        {
            // Null characters are trimmed before semicolons: 1,2.5; followed by a null character
            // gives the fields 1 and 2.5, and an empty reply gives one empty field.
            return result.Trim('\0').Trim(';').Split(',');
        }

        public static int ParseInt(string value)
        {
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        public static uint ParseUInt(string value)
        {
            return uint.Parse(value, CultureInfo.InvariantCulture);
        }
        
        public static double ParseDouble(string value)
        {
            return double.Parse(value, CultureInfo.InvariantCulture);
        }

        public static bool IsBitSet(uint value, int bitPosition)
        {
            // IsBitSet(5, 2) tests 5 & 4 = 4 and returns true; IsBitSet(5, 1) tests 5 & 2 = 0 and
            // returns false.
            return (value & (1 << bitPosition)) != 0;
        }

		public static string SecureString(string parameter, int maxLength)
		{
			if (parameter == null)
			{
				throw new ArgumentNullException(nameof(parameter));
			}

			// Truncation comes before quoting, so the result is at most maxLength plus two
			// characters: with maxLength 3, the input ab"cd is cut to ab" and returned as "ab?".
			parameter = parameter.Length <= maxLength ? parameter : parameter.Substring(0, maxLength);
			foreach (var c in new[] { '"', '§' })
			{
				parameter = parameter.Replace(c, '?');
			}
			return $"\"{parameter}\"";
		}
	}

    /// <summary>
    /// The same helpers in extension form, for calls written on the command or reply text. They stay apart
    /// from SC because files that import SC with "using static" call its members by their plain names.
    /// </summary>
    internal static class SCExtensions
    {
        public static string Format(this string command, params object[] args) => SC.Format(command, args);

        public static string[] ParseResult(this string result) => SC.ParseResult(result);

        public static int ParseInt(this string value) => SC.ParseInt(value);

        public static uint ParseUInt(this string value) => SC.ParseUInt(value);
    }
}
