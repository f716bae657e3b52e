using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Properties;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    internal class Cmc256PlusCapability : TypeCapability
    {
        // 256 PLUS V MODE ANALOG OUTPUTS
        internal static readonly AnalogOutputInfo V1x300 = new(SignalType.V, 14, 1, 300d);
        /// <summary>
        /// The second argument is the wiring image index. GetCustomVGroupsName tells configurations
        /// apart by this number alone, so 17 must stay unique to V2x600 in this class.
        /// </summary>
        internal static readonly AnalogOutputInfo V1x600 = new(SignalType.V, 4, 1, 600d);
        internal static readonly AnalogOutputInfo V2x600 = new(SignalType.V, 17, 2, 600d);
        internal static readonly AnalogOutputInfo V3x300 = new(SignalType.V, 0, 3, 300d);
        internal static readonly AnalogOutputInfo V3x300VNAuto = new(SignalType.V, 13, 3, 300d, Resources.VNAuto, true);

        // 256 PLUS I A/B MODE ANALOG OUTPUTS
        internal static readonly AnalogOutputInfo IA1x37 = new(SignalType.I, 20, 1, 37.5d);
        internal static readonly AnalogOutputInfo IB1x37 = new(SignalType.I, 21, 1, 37.5d);

        internal static readonly AnalogOutputInfo IAB1x75 = new(SignalType.I, 7, 1, 75d);
        internal static readonly AnalogOutputInfo IAB1x12HBPlus = new(SignalType.I, 10, 1, 12.5d, Resources.HighPowerPlus);
        internal static readonly AnalogOutputInfo IAB1x37HB = new(SignalType.I, 11, 1, 37.5d, Resources.HighPower);

        internal static readonly AnalogOutputInfo IA1x12HB = new(SignalType.I, 47, 1, 12.5d, Resources.HighPower);
        internal static readonly AnalogOutputInfo IB1x12HB = new(SignalType.I, 48, 1, 12.5d, Resources.HighPower);

        internal static readonly AnalogOutputInfo IA3x12 = new(SignalType.I, 18, 3, 12.5d);
        internal static readonly AnalogOutputInfo IB3x12 = new(SignalType.I, 19, 3, 12.5d);
        internal static readonly AnalogOutputInfo IAB3x12INAuto = new(SignalType.I, 40, 3, 12.5d, Resources.INAuto, true);
        internal static readonly AnalogOutputInfo IAB3x25 = new(SignalType.I, 5, 3, 25d);
        internal static readonly AnalogOutputInfo IAB3x12HB = new(SignalType.I, 37, 3, 12.5d, Resources.HighPower);

        // 256 PLUS V MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] VGroups = new[]
        {
            AnalogOutputGroup.Cmc256PlusV13,
            AnalogOutputGroup.Cmc256PlusV4,
        };

        // 256 PLUS I A/B MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] IGroups = new[]
        {
            AnalogOutputGroup.Cmc256PlusIA,
            AnalogOutputGroup.Cmc256PlusIB
        };

        // 256 PLUS V MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] VMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc256PlusV13], V3x300, V1x600),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc256PlusV4], V1x300),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc256PlusV13, AnalogOutputGroup.Cmc256PlusV4], V3x300VNAuto, V2x600),
        };

        // 256 PLUS I A/B MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] IMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc256PlusIA], IA3x12, IA1x37, IA1x12HB),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc256PlusIB], IB3x12, IB1x37, IB1x12HB),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc256PlusIA, AnalogOutputGroup.Cmc256PlusIB], IAB3x25, IAB3x12INAuto, IAB3x12HB, IAB1x75, IAB1x37HB, IAB1x12HBPlus),
        };

        /// <summary>
        /// Together with the private constructor this makes the class a singleton with no
        /// per-instance state.
        /// </summary>
        public static Cmc256PlusCapability Instance { get; } = new Cmc256PlusCapability();

        private Cmc256PlusCapability()
        {
        }

        /// <summary>
        /// Returns the shared static arrays themselves, not copies, so every caller sees the same
        /// objects.
        /// </summary>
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
        /// Each default is the first configuration of the first mapping for its type: V3x300 for
        /// group 1-3 and IA3x12 for group A.
        /// </summary>
        public override AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo info, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return V3x300;
            }
            return IA3x12;
        }

        /// <summary>
        /// Only the V2x600 layout gets custom names: channel 0 reads "1, 2" and channel 1 reads "3,
        /// 4". Any other image index, or any other channel of that image, falls through to null,
        /// which the null-forgiving operator hides from the nullable checks.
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
        /// Always returns a value, never null, here the pair 0 and 264.
        /// </summary>
        public override (double, double)? GetSupportsAuxDC(ITestSetTypeInfo info)
        {
            return (0, 264);
        }
    }
}
