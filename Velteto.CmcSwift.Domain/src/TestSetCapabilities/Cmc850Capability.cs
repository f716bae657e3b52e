/*
 * Describes a test-set type with one fixed voltage output and one fixed current output, each in a
 * single group mapped only to itself. Every override ignores info, so all units of this type get
 * the same groups, mappings and defaults, and no auxiliary DC range.
 */
using Velteto.CmcSwift.Domain.Core;

using System.Collections.Generic;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    internal class Cmc850Capability : TypeCapability
    {
        #region V出力

        internal static readonly AnalogOutputInfo V3x300 = new(SignalType.V, 0, 3, 300);

        #endregion

        #region I出力

        internal static readonly AnalogOutputInfo I3x25 = new(SignalType.I, 18, 3, 25);

        #endregion

        public static Cmc850Capability Instance { get; } = new();

        private Cmc850Capability()
        {
        }

        /// <summary>
        /// Returns the same static arrays on every call, not copies, so all callers share them.
        /// </summary>
        public override IReadOnlyList<AnalogOutputGroup> GetGroups(ITestSetTypeInfo info, SignalType signalType) =>
            signalType switch
            {
                SignalType.V => VGroups,
                _ => IGroups
            };

        public override IReadOnlyList<AnalogOutputMapping> GetMappings(ITestSetTypeInfo info, SignalType signalType) =>
            signalType switch
            {
                SignalType.V => VMappings,
                _ => IMappings
            };

        public override AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo info, SignalType signalType) =>
            signalType switch
            {
                SignalType.V => V3x300,
                _ => I3x25
            };

        /// <summary>
        /// Returns null for every unit, where Cmc500Capability returns a fixed (12, 264) pair.
        /// </summary>
        public override (double Min, double Max)? GetSupportsAuxDC(ITestSetTypeInfo info) => null;

        #region グループ

        private static readonly AnalogOutputGroup[] VGroups = [AnalogOutputGroup.Cmc850V13];

        private static readonly AnalogOutputGroup[] IGroups = [AnalogOutputGroup.Cmc850I13];

        #endregion

        #region グループとレンジ/タップ

        /// <summary>
        /// Declared after the output fields they reference, since static initializers run in
        /// textual order and would otherwise capture null.
        /// </summary>
        private static readonly AnalogOutputMapping[] VMappings =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc850V13], [V3x300])
        ];

        private static readonly AnalogOutputMapping[] IMappings =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc850I13], [I3x25])
        ];

        #endregion
    }
}
