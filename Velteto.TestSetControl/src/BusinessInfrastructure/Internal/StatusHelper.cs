/*
 * Converts instrument result text into status values. The first parsed word becomes a register
 * string, and enum-typed statuses are read from text. Each typed getter falls back to its enum's
 * None member when the text does not parse.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal
{
    internal static class StatusHelper
    {
        public static string ParseRegisterValueFromResult(string result)
        {
            var words = Foundation.SC.ParseResult(result);
            // An empty parse returns "0", so callers get a zero register rather than an index
            // error.
            if (words.Length < 1)
            {
                return "0";
            }

            return words[0];
        }

        public static PrimaryStatusRegister GetPrimaryStatusRegister(string result)
        {
            return GetEnumValue<PrimaryStatusRegister>(result, PrimaryStatusRegister.None);
        }

        public static InternalErrors GetInternalErrors(string result)
        {
            return GetEnumValue<InternalErrors>(result, InternalErrors.None);
        }

        public static GpsPtpErrors GetGpsPtpErrors(string result)
        {
            return GetEnumValue<GpsPtpErrors>(result, GpsPtpErrors.None);
        }

        public static IrigBErrors GetIrigBErrors(string result)
        {
            return GetEnumValue<IrigBErrors>(result, IrigBErrors.None);
        }

        public static TEnum GetEnumValue<TEnum>(string stringValue, TEnum defaultValue = default(TEnum)) where TEnum : struct
        {
            TEnum result;
            // Leading and trailing semicolons are stripped before parsing, which is
            // case-sensitive. Numeric text and comma-separated names are accepted; for example,
            // "3;" parses as 3.
            if (!System.Enum.TryParse(stringValue.Trim(';'), false, out result))
            {
                return defaultValue;
            }

            return result;
        }
    }
}
