/*
 * Describes the analog voltage and current outputs of one test-set type, and which combinations of
 * them are available, based on the first three entries of the unit's AnalogOutputsOption list.
 * GetGroups and GetMappings split on signal type, read those three slots through GetOption, and
 * concatenate fixed static tables. Tables for single groups come first, then tables for group
 * pairs and triples that apply only when the matching slots are set together. The static
 * AnalogOutputInfo fields are the catalog those tables point into, and GetDefaultConfig picks one
 * of them. The class holds no instance state, and every table is built once when the type is
 * initialized.
 */
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.Properties;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    internal class Cmc500Capability : TypeCapability
    {
        #region V出力

        /// <summary>
        /// Voltage output catalog; each entry is referenced by a mapping table below. The mapping
        /// tables read these fields in their own static initializers, so these must stay declared
        /// above them: C# runs static field initializers in textual order, and a table placed
        /// earlier would capture null entries.
        /// </summary>
        internal static readonly AnalogOutputInfo VA3x300 = new(SignalType.V, 1002, 3, 300);
        internal static readonly AnalogOutputInfo VB3x300 = new(SignalType.V, 2002, 3, 300);

        internal static readonly AnalogOutputInfo VA1x300HP = new(SignalType.V, 1003, 1, 300, Resources.HighPower);
        internal static readonly AnalogOutputInfo VB1x300HP = new(SignalType.V, 2003, 1, 300, Resources.HighPower);

        internal static readonly AnalogOutputInfo VA1x600 = new(SignalType.V, 1004, 1, 600);
        internal static readonly AnalogOutputInfo VB1x600 = new(SignalType.V, 2004, 1, 600);

        internal static readonly AnalogOutputInfo VA1x300 = new(SignalType.V, 1006, 1, 300);
        internal static readonly AnalogOutputInfo VA2x600 = new(SignalType.V, 1007, 2, 600);

        internal static readonly AnalogOutputInfo VAB3x600 = new(SignalType.V, 1008, 3, 600);
        internal static readonly AnalogOutputInfo VAB3x300HP = new(SignalType.V, 1009, 3, 300, Resources.HighPower);

        #endregion

        #region I出力

        internal static readonly AnalogOutputInfo IA1x30 = new(SignalType.I, 1501, 1, 30);

        internal static readonly AnalogOutputInfo IA3x30 = new(SignalType.I, 1503, 3, 30);
        internal static readonly AnalogOutputInfo IB3x30 = new(SignalType.I, 2503, 3, 30);

        internal static readonly AnalogOutputInfo IA1x90 = new(SignalType.I, 1505, 1, 90);
        internal static readonly AnalogOutputInfo IB1x90 = new(SignalType.I, 2505, 1, 90);

        internal static readonly AnalogOutputInfo IA1x30HB = new(SignalType.I, 1506, 1, 30, Resources.HighPower);
        internal static readonly AnalogOutputInfo IB1x30HB = new(SignalType.I, 2506, 1, 30, Resources.HighPower);

        internal static readonly AnalogOutputInfo IB3x60 = new(SignalType.I, 2507, 3, 60);
        internal static readonly AnalogOutputInfo IC3x60 = new(SignalType.I, 3507, 3, 60);

        internal static readonly AnalogOutputInfo IB1x60HB = new(SignalType.I, 2508, 1, 60, Resources.HighPower);
        internal static readonly AnalogOutputInfo IC1x60HB = new(SignalType.I, 3508, 1, 60, Resources.HighPower);

        internal static readonly AnalogOutputInfo IB1x180 = new(SignalType.I, 2509, 1, 180);
        internal static readonly AnalogOutputInfo IC1x180 = new(SignalType.I, 3509, 1, 180);

        internal static readonly AnalogOutputInfo IAB3x60 = new(SignalType.I, 1511, 3, 60);
        internal static readonly AnalogOutputInfo IAB3x30HB = new(SignalType.I, 1512, 3, 30, Resources.HighPower);
        /// <summary>
        /// The only entry built with Resources.HighPowerPlus rather than Resources.HighPower.
        /// </summary>
        internal static readonly AnalogOutputInfo IAB1x30HB = new(SignalType.I, 1513, 1, 30, Resources.HighPowerPlus);
        internal static readonly AnalogOutputInfo IAB1x180 = new(SignalType.I, 1514, 1, 180);

        internal static readonly AnalogOutputInfo IAB3x90 = new(SignalType.I, 1516, 3, 90);
        internal static readonly AnalogOutputInfo IAB1x270 = new(SignalType.I, 1517, 1, 270);

        internal static readonly AnalogOutputInfo IBC3x90 = new(SignalType.I, 2518, 3, 90);
        internal static readonly AnalogOutputInfo IBC1x270 = new(SignalType.I, 2519, 1, 270);

        internal static readonly AnalogOutputInfo IABC3x120 = new(SignalType.I, 1520, 3, 120);
        internal static readonly AnalogOutputInfo IABC1x360 = new(SignalType.I, 1521, 1, 360);

        internal static readonly AnalogOutputInfo IBC3x120 = new(SignalType.I, 2523, 3, 120);

        internal static readonly AnalogOutputInfo IABC3x150 = new(SignalType.I, 1525, 3, 150);
        internal static readonly AnalogOutputInfo IABC1x450 = new(SignalType.I, 1526, 1, 450);

        internal static readonly AnalogOutputInfo IBC1x360 = new(SignalType.I, 2527, 1, 360);

        #endregion

        /// <summary>
        /// Single shared instance; the private constructor keeps any other from being created.
        /// </summary>
        public static Cmc500Capability Instance { get; } = new();

        private Cmc500Capability()
        {
        }

        public override bool SupportsSafety => true;

        /// <summary>
        /// Any signal type other than V takes the current path, and only the option list of info is
        /// read.
        /// </summary>
        public override IReadOnlyList<AnalogOutputGroup> GetGroups(ITestSetTypeInfo info, SignalType signalType) =>
            signalType switch
            {
                SignalType.V => GetVGroups(info.AnalogOutputsOption),
                _ => GetIGroups(info.AnalogOutputsOption)
            };

        public override IReadOnlyList<AnalogOutputMapping> GetMappings(ITestSetTypeInfo info, SignalType signalType) =>
            signalType switch
            {
                SignalType.V => GetVMappings(info),
                _ => GetIMappings(info)
            };

        /// <summary>
        /// The voltage default is VA3x300 whatever the options are; only the current default
        /// depends on the slots. Example: options (V, S, S) match none of the H or U tests and give
        /// IB3x30.
        /// </summary>
        public override AnalogOutputInfo GetDefaultConfig(ITestSetTypeInfo info, SignalType signalType)
        {
            // Slot 1 is checked before slot 2, so when both are H the default is the B-group 3x60
            // config, not the C-group one. With neither H, IB3x30 is returned unless slot 0 is U
            // and slot 1 is not S, in which case the A-group IA3x30 is returned.
            AnalogOutputInfo GetDefaultI(ITestSetTypeInfo e) =>
                e.AnalogOutputsOption[1] == AnalogOutputOption.H
                    ? IB3x60
                    : e.AnalogOutputsOption[2] == AnalogOutputOption.H
                        ? IC3x60
                        : e.AnalogOutputsOption[0] == AnalogOutputOption.U && e.AnalogOutputsOption[1] != AnalogOutputOption.S
                            ? IA3x30
                            : IB3x30;

            return signalType switch
            {
                SignalType.V => VA3x300,
                _ => GetDefaultI(info)
            };
        }

        /// <summary>
        /// Names only the two channels of the VA2x600 wiring, whose mapping spans both the VA13 and
        /// VA4 groups. Any other wiring or channel gets null, and info is not read.
        /// </summary>
        public override string GetCustomVGroupsName(ITestSetTypeInfo info, int wiringImageIndex, int channelIndex)
        {
            if (wiringImageIndex == VA2x600.WiringImageIndex && channelIndex == 0)
            {
                return "A1, A2";
            }
            else if (wiringImageIndex == VA2x600.WiringImageIndex && channelIndex == 1)
            {
                return "A3, A4";
            }
            return null;
        }

        /// <summary>
        /// Returns the same (12, 264) pair for every unit of this type; info is not read.
        /// </summary>
        public override (double Min, double Max)? GetSupportsAuxDC(ITestSetTypeInfo info) => (Min: 12, Max: 264);

        #region グループ

        /// <summary>
        /// Only slots 0 and 1 matter here; slot 2 is ignored. U and V give the same A groups, and
        /// only S in slot 1 adds VB13, so H there adds nothing. Example: (U, S, H) yields VA13,
        /// VA4, VB13; (V, H, H) yields VA13, VA4.
        /// </summary>
        private static IReadOnlyList<AnalogOutputGroup> GetVGroups(IReadOnlyList<AnalogOutputOption> option)
        {
            var (V, S, H) = GetOption(option);

            var a = V switch
            {
                AnalogOutputOption.U => new[] { AnalogOutputGroup.Cmc500VA13, AnalogOutputGroup.Cmc500VA4 },
                AnalogOutputOption.V => new[] { AnalogOutputGroup.Cmc500VA13, AnalogOutputGroup.Cmc500VA4 },
                _ => Array.Empty<AnalogOutputGroup>()
            };

            var b = S switch
            {
                AnalogOutputOption.S => new[] { AnalogOutputGroup.Cmc500VB13 },
                _ => Array.Empty<AnalogOutputGroup>()
            };

            // The spread copies into a new array, so each call returns a fresh array rather than
            // one of the static ones.
            return [.. a.Concat(b)];
        }

        /// <summary>
        /// Slot 0 decides the A groups: U gives both IA13 and IA4, V gives only IA4. Slot 1 adds
        /// IB13 for S or H alike, and H in slot 2 adds IC. Example: (U, H, H) yields IA13, IA4,
        /// IB13, IC.
        /// </summary>
        private static IReadOnlyList<AnalogOutputGroup> GetIGroups(IReadOnlyList<AnalogOutputOption> option)
        {
            var (V, S, H) = GetOption(option);

            var a = V switch
            {
                AnalogOutputOption.U => new[] { AnalogOutputGroup.Cmc500IA13, AnalogOutputGroup.Cmc500IA4 },
                AnalogOutputOption.V => new[] { AnalogOutputGroup.Cmc500IA4 },
                _ => Array.Empty<AnalogOutputGroup>()
            };

            var b = S switch
            {
                AnalogOutputOption.S => new[] { AnalogOutputGroup.Cmc500IB13 },
                AnalogOutputOption.H => new[] { AnalogOutputGroup.Cmc500IB13 },
                _ => Array.Empty<AnalogOutputGroup>()
            };

            var c = H switch
            {
                AnalogOutputOption.H => new[] { AnalogOutputGroup.Cmc500IC },
                _ => Array.Empty<AnalogOutputGroup>()
            };

            return [.. a.Concat(b).Concat(c)];
        }

        #endregion

        #region グループとレンジ/タップ

        /// <summary>
        /// Single-bank tables come first, then the A+B combined table, but only when slot 0 is U or
        /// V and slot 1 is S. Example: (V, S, H) gives the three VOutUXX mappings, the one VOutXSX
        /// mapping and the one VOutUSX mapping, five in all.
        /// </summary>
        private static IReadOnlyList<AnalogOutputMapping> GetVMappings(ITestSetTypeInfo info)
        {
            var (V, S, H) = GetOption(info.AnalogOutputsOption);

            var a = V switch
            {
                AnalogOutputOption.U => VOutUXX,
                AnalogOutputOption.V => VOutVXX,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var b = S switch
            {
                AnalogOutputOption.S => VOutXSX,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var c = (V, S) switch
            {
                (AnalogOutputOption.U, AnalogOutputOption.S) => VOutUSX,
                (AnalogOutputOption.V, AnalogOutputOption.S) => VOutVSX,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            return [.. a.Concat(b).Concat(c)];
        }

        /// <summary>
        /// Layered like GetVMappings: single groups (a, b, c), then the A+B and B+C pairs (d, e),
        /// then the A+B+C triple (f). Slot 0 V adds only IA4 and never joins a pair or triple, and
        /// whether slot 1 is S or H picks the table used for each pair or triple. Example: (U, H,
        /// H) gives IOutUXX (two), IOutXHX, IOutXXH, IOutUHX, IOutXHH and IOutUHH, seven mappings;
        /// (U, S, S) gives IOutUXX, IOutXSX and IOutUSX, four.
        /// </summary>
        private static IReadOnlyList<AnalogOutputMapping> GetIMappings(ITestSetTypeInfo info)
        {
            var (V, S, H) = GetOption(info.AnalogOutputsOption);

            var a = V switch
            {
                AnalogOutputOption.U => IOutUXX,
                AnalogOutputOption.V => IOutVXX,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var b = S switch
            {
                AnalogOutputOption.S => IOutXSX,
                AnalogOutputOption.H => IOutXHX,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var c = H switch
            {
                AnalogOutputOption.H => IOutXXH,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var d = (V, S) switch
            {
                (AnalogOutputOption.U, AnalogOutputOption.S) => IOutUSX,
                (AnalogOutputOption.U, AnalogOutputOption.H) => IOutUHX,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var e = (S, H) switch
            {
                (AnalogOutputOption.S, AnalogOutputOption.H) => IOutXSH,
                (AnalogOutputOption.H, AnalogOutputOption.H) => IOutXHH,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            var f = (V, S, H) switch
            {
                (AnalogOutputOption.U, AnalogOutputOption.S, AnalogOutputOption.H) => IOutUSH,
                (AnalogOutputOption.U, AnalogOutputOption.H, AnalogOutputOption.H) => IOutUHH,
                _ => Array.Empty<AnalogOutputMapping>()
            };

            // Concatenation order fixes the result order: single-group mappings first, then pairs,
            // then the triple.
            return [.. a.Concat(b).Concat(c).Concat(d).Concat(e).Concat(f)];

        }

        /// <summary>
        /// Each mapping pairs a set of groups with the outputs offered when those groups are used
        /// together; the third entry needs both VA13 and VA4.
        /// </summary>
        private static readonly AnalogOutputMapping[] VOutUXX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500VA13], [VA3x300, VA1x600, VA1x300HP]),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500VA4], [VA1x300]),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500VA13, AnalogOutputGroup.Cmc500VA4], [VA2x600])
        ];

        private static readonly AnalogOutputMapping[] VOutVXX = VOutUXX; // U = V

        private static readonly AnalogOutputMapping[] VOutXSX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500VB13], [VB3x300, VB1x600, VB1x300HP]),
        ];

        private static readonly AnalogOutputMapping[] VOutUSX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500VA13, AnalogOutputGroup.Cmc500VB13], [VAB3x600, VAB3x300HP]),
        ];

        private static readonly AnalogOutputMapping[] VOutVSX = VOutUSX; // U = V

        /// <summary>
        /// IOutVXX below keeps only the IA4 row of this table, matching GetIGroups giving slot 0 V
        /// just IA4.
        /// </summary>
        private static readonly AnalogOutputMapping[] IOutUXX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA13], [IA3x30, IA1x90, IA1x30HB]),
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA4], [IA1x30])
        ];

        private static readonly AnalogOutputMapping[] IOutVXX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA4], [IA1x30])
        ];

        private static readonly AnalogOutputMapping[] IOutXSX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IB13], [IB3x30, IB1x90, IB1x30HB])
        ];

        /// <summary>
        /// Same B group as IOutXSX, but with the IB3x60, IB1x180 and IB1x60HB outputs used when
        /// slot 1 is H.
        /// </summary>
        private static readonly AnalogOutputMapping[] IOutXHX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IB13], [IB3x60, IB1x180, IB1x60HB])
        ];

        private static readonly AnalogOutputMapping[] IOutXXH =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IC], [IC3x60, IC1x180, IC1x60HB])
        ];

        private static readonly AnalogOutputMapping[] IOutUSX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA13, AnalogOutputGroup.Cmc500IB13], [IAB3x60, IAB3x30HB, IAB1x30HB, IAB1x180])
        ];

        private static readonly AnalogOutputMapping[] IOutUHX =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA13, AnalogOutputGroup.Cmc500IB13], [IAB3x90, IAB1x270])
        ];

        private static readonly AnalogOutputMapping[] IOutXSH =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IB13, AnalogOutputGroup.Cmc500IC], [IBC3x90, IBC1x270])
        ];

        private static readonly AnalogOutputMapping[] IOutXHH =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IB13, AnalogOutputGroup.Cmc500IC], [IBC3x120,IBC1x360])
        ];

        /// <summary>
        /// Triple tables span all three current groups; IOutUSH is used for (U, S, H) and IOutUHH
        /// for (U, H, H).
        /// </summary>
        private static readonly AnalogOutputMapping[] IOutUSH =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA13, AnalogOutputGroup.Cmc500IB13, AnalogOutputGroup.Cmc500IC], [IABC3x120, IABC1x360])
        ];

        private static readonly AnalogOutputMapping[] IOutUHH =
        [
            new AnalogOutputMapping([AnalogOutputGroup.Cmc500IA13, AnalogOutputGroup.Cmc500IB13, AnalogOutputGroup.Cmc500IC], [IABC3x150, IABC1x450])
        ];

        #endregion

        /// <summary>
        /// Reads slots 0, 1 and 2 by position, so the option list needs at least three entries; any
        /// further entries are ignored.
        /// </summary>
        private static (AnalogOutputOption V, AnalogOutputOption S, AnalogOutputOption H) GetOption(IReadOnlyList<AnalogOutputOption> option) => (option[0], option[1], option[2]);
    }
}
