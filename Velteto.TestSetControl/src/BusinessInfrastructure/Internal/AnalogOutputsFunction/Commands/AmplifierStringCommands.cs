/*
 * Holds composite format strings for amplifier and output commands, with numbered placeholders to
 * be filled by formatting. The Get and Scan strings, and only these, contain a '?'. The rest have
 * none.
 */
namespace Velteto.TestSetControl.BusinessInfrastructure.Internal.AnalogOutputsFunction.Commands
{
    class AmplifierStringCommands
    {
        public AmplifierStringCommands()
        {
        }

        internal static string GetConfigurationCountCommand = "amp:cfg?";
        internal static string GetConfigurationInfoCommand = "amp:cfg?({0})";
        internal static string ClearAmplifiersRoutingCommand = "amp:route(clr)";
        /// <summary>
        /// {0}({1}) writes the first argument followed by the second in parentheses. The zero
        /// variant below ends with fixed literals instead.
        /// </summary>
        internal static string RouteAmplifierCommand = "amp:route({0}({1}), {2})";
        internal static string RouteAmplifierWithZeroCommand = "amp:route({0}({1}),{2},zero,3)";
        /// <summary>
        /// Takes eleven arguments, {0} to {10}. The literals 0 and 1000 always sit between {4} and
        /// {5}.
        /// </summary>
        internal static string RouteLlxLinearAmplifierCommand = "amp:route({0}({1}), {2}, lin, {3}, {4}, 0, 1000, {5}, {6}, {7}, {8}, {9}, {10})";
        /// <summary>
        /// Same layout as the lin route, plus a twelfth argument {11} at the end.
        /// </summary>
        internal static string RouteLlxRogowskiAmplifierCommand = "amp:route({0}({1}), {2}, rog, {3}, {4}, 0, 1000, {5}, {6}, {7}, {8}, {9}, {10}, {11})";
        /// <summary>
        /// Ten arguments: {1} follows the literal sim, and {2} to {9} follow lin.
        /// </summary>
        internal static string DefineExternalLinearAmplifier = "amp:def({0}, sim, {1}, lin, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9})";
        /// <summary>
        /// Takes eleven arguments, one more than the lin definition above.
        /// </summary>
        internal static string DefineExternalRogowskiAmplifier = "amp:def({0}, sim, {1}, rog, {2}, {3}, {4}, {5}, {6}, {7}, {8}, {9}, {10})";
        internal static string SetOverloadDisableTime = "amp:ovl({0})";

        internal static string DefineInternalAmplifierCommand = "amp:def({0}, int)";
        internal static string ScanForExternalAmplifiersCommand = "amp:scan?";
        /// <summary>
        /// Four arguments, prefixed with out: rather than amp:.
        /// </summary>
        internal static string SetZeroCommand = "out:{0}({1}):zero({2},{3})";
        internal static string SetRangeCommand = "amp:range({0}({1}),{2})";
        internal static string GetAmplifierInfoCommand = "amp:def?({0})";
        internal static string GetAmplifierInfoHarmCommand = "amp:cfg?({0}, harm)";
        internal static string ClearAmplifiersCommand = "amp:def(clr)";
        internal static string GetAmplifiersLastCalilibrationDateCommand = "amp:param?({0},cal)";
        internal static string DefineNominalFrequencyCommand = "out:nomfreq({0})";
        /// <summary>
        /// Has no placeholder, so it can be sent without formatting.
        /// </summary>
        internal static string DefineCalibrationNominalFrequencyCommand = "out:nomfreq(cal)";
    }
}
