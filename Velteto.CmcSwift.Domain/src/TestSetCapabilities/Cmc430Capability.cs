/*
 * Describes the analog outputs of the 430 model, which differs from its siblings on the voltage
 * side. It has two three-channel groups, 1-3 and 4-6, each offering 3 x 150 or 1 x 300, and a
 * combined mapping that lists 3 x 300 before the VN auto variant. Current uses one group, 1-3,
 * with 3 x 12.5, 1 x 37.5 and the high power 1 x 12.5. A singleton serves the tables and ignores
 * info.
 */
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Properties;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    internal class Cmc430Capability : TypeCapability
    {
        // 430 V MODE ANALOG OUTPUTS
        internal static readonly AnalogOutputInfo VA1x300 = new(SignalType.V, 54, 1, 300d);
        internal static readonly AnalogOutputInfo VB1x300 = new(SignalType.V, 55, 1, 300d);
        internal static readonly AnalogOutputInfo VA3x150 = new(SignalType.V, 18, 3, 150d);
        internal static readonly AnalogOutputInfo VB3x150 = new(SignalType.V, 19, 3, 150d);
        internal static readonly AnalogOutputInfo VAB3x150VNAuto = new(SignalType.V, 13, 3, 150d, Resources.VNAuto, true);
        /// <summary>
        /// Listed first in the combined mapping, so a caller taking the first entry there gets 3 x
        /// 300 rather than the VN auto variant.
        /// </summary>
        internal static readonly AnalogOutputInfo VAB3x300 = new(SignalType.V, 56, 3, 300d);

        // 430 I OUTPUTS
        internal static readonly AnalogOutputInfo I1x12HB = new(SignalType.I, 12, 1, 12.5d, Resources.HighPower);
        internal static readonly AnalogOutputInfo I1x37 = new(SignalType.I, 1, 1, 37.5d);
        /// <summary>
        /// Names render as "3 x 12.5 A" and so on, with the decimal separator taken from the
        /// current culture.
        /// </summary>
        internal static readonly AnalogOutputInfo I3x12 = new(SignalType.I, 0, 3, 12.5d);

        // 430 V MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] VGroups = new[]
        {
            AnalogOutputGroup.Cmc430V13,
            AnalogOutputGroup.Cmc430V46,
        };

        // 430 I MODE ANALOG OUTPUT GROUPS
        private static readonly AnalogOutputGroup[] IGroups = new[]
        {
            AnalogOutputGroup.Cmc430I13
        };

        // 430 V MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] VMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc430V13], VA3x150, VA1x300),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc430V46], VB3x150, VB1x300),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc430V13, AnalogOutputGroup.Cmc430V46], VAB3x300, VAB3x150VNAuto),
        };

        // 430 I MODE ANALOG OUTPUT GROUP TO CONFIGURATION MAPPINGS
        private static readonly AnalogOutputMapping[] IMappings = new[]
        {
            new AnalogOutputMapping([AnalogOutputGroup.Cmc430I13], I3x12, I1x37, I1x12HB),
        };

        public static Cmc430Capability Instance { get; } = new Cmc430Capability();

        private Cmc430Capability()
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
        /// Unlike the siblings, the V default is VA3x150, the first entry for group 1-3; current
        /// defaults to I3x12.
        /// </summary>
        public override AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo info, SignalType signalType)
        {
            if (signalType == SignalType.V)
            {
                return VA3x150;
            }
            return I3x12;
        }

        /// <summary>
        /// The lower bound is 12 rather than the 0 used by the other models shown; the upper bound,
        /// 264, is the same.
        /// </summary>
        public override (double, double)? GetSupportsAuxDC(ITestSetTypeInfo info)
        {
            return (12, 264);
        }
    }
}
