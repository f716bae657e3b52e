/*
 * Converts between device model strings, TestSetType values and license names. FromModel folds
 * several model spellings into one type using exact, case-sensitive matches. ToModel returns one
 * canonical spelling per type, so a round trip can change the string.
 */
using Velteto.TestSetControl.Core;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// For example, "CMC356-NET2" maps to Cmc356, and ToModel turns that into "CMC356". Any
    /// unlisted string, null included, falls to Unknown, and ToModel(Unknown) gives "Unknown".
    /// Cmc430 and Arco400 map back to their NET2 spellings, which are the only spellings FromModel
    /// accepts for them.
    /// </summary>
    public static class TestSetTypeMapper
    {
        /// <summary>
        /// Get the <see cref="TestSetType"/> from the <see cref="IDevice.Model"/> property.
        /// </summary>
        public static TestSetType FromModel(string model) => model switch
        {
            "CMC256-6" or "CMC256-6-EP" or "CMC256-6-NET2" => TestSetType.Cmc256_6,
            "CMC256plus" or "CMC256plus-NET2" => TestSetType.Cmc256Plus,
            "CMC353-NET2" or "CMC353" => TestSetType.Cmc353,
            "CMC356-NET2" or "CMC356" => TestSetType.Cmc356,
            "CMC850-NET2" or "CMC850" => TestSetType.Cmc850,
            "ARCO400-NET2" => TestSetType.Arco400,
            "CMC430-NET2" => TestSetType.Cmc430,
            "CMC500" => TestSetType.Cmc500,
            _ => TestSetType.Unknown
        };

        /// <summary>
        /// Get the <see cref="IDevice.Model"/> from the <see cref="TestSetType"/>. 
        /// </summary>
        public static string ToModel(TestSetType testSetType) => testSetType switch
        {
            TestSetType.Cmc256_6 => "CMC256-6",
            TestSetType.Cmc256Plus => "CMC256plus",
            TestSetType.Cmc353 => "CMC353",
            TestSetType.Cmc356 => "CMC356",
            TestSetType.Cmc430 => "CMC430-NET2",
            TestSetType.Cmc850 => "CMC850",
            TestSetType.Cmc500 => "CMC500",
            TestSetType.Arco400 => "ARCO400-NET2",
            _ => "Unknown"
        };

        /// <summary>
        /// Unlike ToModel, this drops the suffixes: Cmc256_6 gives "CMC256" and Cmc430 gives
        /// "CMC430".
        /// </summary>
        internal static string ToLicenseString(TestSetType testSetType) => testSetType switch
        {
            TestSetType.Cmc256_6 => "CMC256",
            TestSetType.Cmc256Plus => "CMC256plus",
            TestSetType.Cmc353 => "CMC353",
            TestSetType.Cmc356 => "CMC356",
            TestSetType.Cmc430 => "CMC430",
            TestSetType.Cmc850 => "CMC850",
            TestSetType.Cmc500 => "CMC500",
            TestSetType.Arco400 => "ARCO400",
            _ => "Unknown"
        };
    }
}
