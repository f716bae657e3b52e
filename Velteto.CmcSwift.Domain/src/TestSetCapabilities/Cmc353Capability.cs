using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Properties;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    internal class Cmc353Capability : TypeCapability
    {
        // 353 V MODE ANALOG OUTPUTS
        internal static readonly AnalogOutputInfo V1x300 = new(SignalType.V, 14, 1, 300d);
        internal static readonly AnalogOutputInfo V1x600 = new(SignalType.V, 4, 1, 600d);
        internal static readonly AnalogOutputInfo V2x600 = new(SignalType.V, 17, 2, 600d);
        internal static readonly AnalogOutputInfo V3x300 = new(SignalType.V, 0, 3, 300d);
        internal static readonly AnalogOutputInfo V3x300VNAuto = new(SignalType.V, 13, 3, 300d, Resources.VNAuto, true);

        // 353 I OUTPUTS
        internal static readonly AnalogOutputInfo I1x32HB = new(SignalType.I, 52, 1, 32d, Resources.HighPower);
        internal static readonly AnalogOutputInfo I1x64 = new(SignalType.I, 51, 1, 64d);
        /// <summary>
        /// I3x32 shares image index 0 with V3x300, so the index alone does not identify a
        /// configuration across signal types.
        /// </summary>
        internal static readonly AnalogOutputInfo I3x32 = new(SignalType.I, 0, 3, 32d);

        // 353 V MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] VGroups = new[]
        {
            AnalogOutputGroup.Cmc353V13,
            AnalogOutputGroup.Cmc353V4,
        };

        // 353 I MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] IGroups = new[]
        {
            AnalogOutputGroup.Cmc353I13
        };

        // 353 V MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] VMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc353V13], V3x300, V1x600),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc353V4], V1x300),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc353V13, AnalogOutputGroup.Cmc353V4], V3x300VNAuto, V2x600),
        };

        // 353 I MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] IMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc353I13], I3x32, I1x64, I1x32HB),
        };

        /// <summary>
        /// The private constructor below keeps this the sole instance.
        /// </summary>
        public static Cmc353Capability Instance { get; } = new Cmc353Capability();

        private Cmc353Capability()
        {
        }

        public override IReadOnlyList<AnalogOutputGroup> GetGroups(ITestSetTypeInfo info, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return VGroups;
            }
            return IGroups;
        }

        public override IReadOnlyList<AnalogOutputMapping> GetMappings(ITestSetTypeInfo info, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return VMappings;
            }
            return IMappings;
        }

        /// <summary>
        /// The defaults are the first configuration of the first mapping for each type, V3x300 and
        /// I3x32.
        /// </summary>
        public override AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo info, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return V3x300;
            }
            return I3x32;
        }

        /// <summary>
        /// Matches on the image index only, so any configuration with index 17 would get these
        /// names; here that is V2x600. Channels past 1 and all other images yield null.
        /// </summary>
        public override string GetCustomVGroupsName(ITestSetTypeInfo info, int wiringImageIndex, int channelIndex)
        {
            if (wiringImageIndex == V2x600.WiringImageIndex)
            {
                if (channelIndex == 0) return "1, 2";
                if (channelIndex == 1) return "3, 4";
            }

            return null!;
        }

        /// <summary>
        /// The same fixed pair, 0 and 264, as the 256 PLUS and 356 return, and never null.
        /// </summary>
        public override (double, double)? GetSupportsAuxDC(ITestSetTypeInfo info)
        {
            return (0, 264);
        }
    }
}
