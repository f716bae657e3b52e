using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Properties;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    internal class Cmc356Capability : TypeCapability
    {
        // 356 V MODE ANALOG OUTPUTS
        internal static readonly AnalogOutputInfo V1x300 = new(SignalType.V, 14, 1, 300d);
        internal static readonly AnalogOutputInfo V1x600 = new(SignalType.V, 4, 1, 600d);
        internal static readonly AnalogOutputInfo V2x600 = new(SignalType.V, 17, 2, 600d);
        internal static readonly AnalogOutputInfo V3x300 = new(SignalType.V, 0, 3, 300d);
        internal static readonly AnalogOutputInfo V3x300VNAuto = new(SignalType.V, 13, 3, 300d, Resources.VNAuto, true);

        // 356 I A/B MODE ANALOG OUTPUTS
        internal static readonly AnalogOutputInfo IA1x32HB = new(SignalType.I, 47, 1, 32d, Resources.HighPower);
        internal static readonly AnalogOutputInfo IB1x32HB = new(SignalType.I, 48, 1, 32d, Resources.HighPower);
        /// <summary>
        /// Its suffix comes from HighPowerPlus, so its Name differs from the plain high power
        /// entries only in that text; image index 10 is the same as IAB1x12HBPlus on the 256 PLUS.
        /// </summary>
        internal static readonly AnalogOutputInfo IAB1x32HBPlus = new(SignalType.I, 10, 1, 32d, Resources.HighPowerPlus);

        internal static readonly AnalogOutputInfo IA1x64 = new(SignalType.I, 44, 1, 64d);
        internal static readonly AnalogOutputInfo IB1x64 = new(SignalType.I, 45, 1, 64d);
        internal static readonly AnalogOutputInfo IAB1x64HB = new(SignalType.I, 42, 1, 64d, Resources.HighPower);

        /// <summary>
        /// The only 1 x 128 configuration, offered only in the combined A and B mapping; Name
        /// renders it as "1 x 128 A".
        /// </summary>
        internal static readonly AnalogOutputInfo IAB1x128 = new(SignalType.I, 43, 1, 128d);

        internal static readonly AnalogOutputInfo IA3x32 = new(SignalType.I, 18, 3, 32d);
        internal static readonly AnalogOutputInfo IB3x32 = new(SignalType.I, 19, 3, 32d);
        /// <summary>
        /// The last argument makes this the only current configuration in this class with HasNAuto
        /// set.
        /// </summary>
        internal static readonly AnalogOutputInfo IAB3x32INAuto = new(SignalType.I, 40, 3, 32d, Resources.INAuto, true);
        internal static readonly AnalogOutputInfo IAB3x32HB = new(SignalType.I, 37, 3, 32d, Resources.HighPower);
        internal static readonly AnalogOutputInfo IAB3x64 = new(SignalType.I, 5, 3, 64d);

        // 356 V MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] VGroups = new[]
        {
            AnalogOutputGroup.Cmc356V13,
            AnalogOutputGroup.Cmc356V4,
        };

        // 356 I A/B MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] IGroups = new[]
        {
            AnalogOutputGroup.Cmc356IA,
            AnalogOutputGroup.Cmc356IB
        };

        // 356 V MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] VMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc356V13], V3x300, V1x600),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc356V4], V1x300),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc356V13, AnalogOutputGroup.Cmc356V4], V3x300VNAuto, V2x600),
        };

        // 356 I A/B MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] IMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc356IA], IA3x32, IA1x64, IA1x32HB),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc356IB], IB3x32, IB1x64, IB1x32HB),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc356IA, AnalogOutputGroup.Cmc356IB], IAB3x64, IAB3x32INAuto, IAB3x32HB, IAB1x128, IAB1x64HB, IAB1x32HBPlus),
        };

        public static Cmc356Capability Instance { get; } = new Cmc356Capability();

        private Cmc356Capability()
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

        /// <summary>
        /// Configs keep the order in which they are listed, so the combined A and B mapping starts
        /// with IAB3x64.
        /// </summary>
        public override IReadOnlyList<AnalogOutputMapping> GetMappings(ITestSetTypeInfo info, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return VMappings;
            }
            return IMappings;
        }

        /// <summary>
        /// The first parameter is named infoSignalType here but goes unused, like info in the
        /// sibling classes. The defaults are V3x300 and IA3x32, each the first entry of the first
        /// mapping for its type.
        /// </summary>
        public override AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo infoSignalType, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return V3x300;
            }
            return IA3x32;
        }

        /// <summary>
        /// The same as the 256 PLUS and 353 versions: index 17 is V2x600 here too, so channels 0
        /// and 1 become "1, 2" and "3, 4", and every other case returns null.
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

        public override (double, double)? GetSupportsAuxDC(ITestSetTypeInfo info)
        {
            return (0, 264);
        }
    }
}
