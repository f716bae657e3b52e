using Velteto.CmcSwift.Domain.Core;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    public class AnalogOutputGroup
    {
        /// <summary>
        /// Static auto-property initializers run in the order written, and the aliases further down
        /// depend on that order.
        /// </summary>
        public static AnalogOutputGroup Cmc256PlusV13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.V);
        public static AnalogOutputGroup Cmc256PlusV4 { get; } = new AnalogOutputGroup(1, "4", SignalType.V);
        public static AnalogOutputGroup Cmc256PlusIA { get; } = new AnalogOutputGroup(3, "A", SignalType.I);
        public static AnalogOutputGroup Cmc256PlusIB { get; } = new AnalogOutputGroup(3, "B", SignalType.I);

        public static AnalogOutputGroup Cmc353V13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.V);
        public static AnalogOutputGroup Cmc353V4 { get; } = new AnalogOutputGroup(1, "4", SignalType.V);
        public static AnalogOutputGroup Cmc353I13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.I);

        public static AnalogOutputGroup Cmc356V13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.V);
        public static AnalogOutputGroup Cmc356V4 { get; } = new AnalogOutputGroup(1, "4", SignalType.V);
        public static AnalogOutputGroup Cmc356IA { get; } = new AnalogOutputGroup(3, "A", SignalType.I);
        public static AnalogOutputGroup Cmc356IB { get; } = new AnalogOutputGroup(3, "B", SignalType.I);

        public static AnalogOutputGroup Cmc430V13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.V);
        public static AnalogOutputGroup Cmc430V46 { get; } = new AnalogOutputGroup(3, "4-6", SignalType.V);
        public static AnalogOutputGroup Cmc430I13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.I);

        public static AnalogOutputGroup Cmc500VA13 { get; } = new AnalogOutputGroup(3, "A1-3", SignalType.V, SignalType.I);
        public static AnalogOutputGroup Cmc500VA4 { get; } = new AnalogOutputGroup(1, "A4", SignalType.V, SignalType.I);
        public static AnalogOutputGroup Cmc500VB13 { get; } = new AnalogOutputGroup(3, "B", SignalType.V, SignalType.I);

        public static AnalogOutputGroup Cmc500IA13 { get; } = Cmc500VA13;
        public static AnalogOutputGroup Cmc500IA4 { get; } = Cmc500VA4;
        public static AnalogOutputGroup Cmc500IB13 { get; } = Cmc500VB13;
        public static AnalogOutputGroup Cmc500IC { get; } = new AnalogOutputGroup(3, "C", SignalType.I);

        public static AnalogOutputGroup Cmc850V13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.V);
        public static AnalogOutputGroup Cmc850I13 { get; } = new AnalogOutputGroup(3, "1-3", SignalType.I);

        public int ChannelsCount { get; }
        public IReadOnlyList<SignalType> SignalTypes { get; }
        public string Name { get; }

        /// <summary>
        /// The params array is stored as given and exposed read-only; a group built with two types,
        /// such as Cmc500VA13, lists both V and I.
        /// </summary>
        private AnalogOutputGroup(int channelsCount, string name, params SignalType[] signalTypes)
        {
            ChannelsCount = channelsCount;
            SignalTypes = signalTypes;
            Name = name;
        }

        public override string ToString()
        {
            // For Cmc500VA13 this gives the class name, then 3x, then the two signal types joined
            // by a comma and a space, then A1-3.
            return $"{nameof(AnalogOutputGroup)} {ChannelsCount}x{string.Join(", ", SignalTypes)} {Name}";
        }
    }
}
