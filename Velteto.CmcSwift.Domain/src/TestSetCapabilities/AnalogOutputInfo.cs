/*
 * Describes one selectable output configuration and its display label, and pairs a set of groups
 * with the configurations offered for it.
 */
using Velteto.CmcSwift.Domain.Core;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    public class AnalogOutputInfo
    {
        public AnalogOutputInfo(SignalType signalType, int wiringImageIndex, int channelsCount, double maxRmsOutput, string? suffix = null, bool hasNAuto = false)
        {
            SignalType = signalType;
            WiringImageIndex = wiringImageIndex;
            ChannelsCount = channelsCount;
            HasNAuto = hasNAuto;
            MaxRmsOutput = maxRmsOutput;
            // A null suffix adds nothing; otherwise the suffix gets a leading space and its inner
            // spaces become non-breaking, so a label "a b" turns into " a\xA0b" and cannot wrap.
            suffix = suffix == null ? "" : " " + suffix.Replace(' ', Convert.ToChar(160)); //\xA0
            // Any type other than V gets the A unit: 3 channels at 37.5 give "3 x 37.5 A". The
            // number is formatted with the current culture.
            Name = signalType == SignalType.V ? $"{ChannelsCount} x {MaxRmsOutput} V{suffix}" : $"{ChannelsCount} x {MaxRmsOutput} A{suffix}";
        }

        public SignalType SignalType { get; }
        public int WiringImageIndex { get; }
        public int ChannelsCount { get; }
        public bool HasNAuto { get; }
        public double MaxRmsOutput { get; }
        public string Name { get; }

        public override string ToString()
        {
            return nameof(AnalogOutputInfo) + ' ' + Name;
        }
    }

    public class AnalogOutputMapping
    {
        /// <summary>
        /// The constructor is internal, so mappings can only be built inside this assembly, as the
        /// capability tables do.
        /// </summary>
        internal AnalogOutputMapping(IReadOnlyList<AnalogOutputGroup> groups, params AnalogOutputInfo[] configs)
        {
            Groups = groups;
            Configs = configs;
        }

        public IReadOnlyList<AnalogOutputGroup> Groups { get; }
        public IReadOnlyList<AnalogOutputInfo> Configs { get; }
    }
}
