using Velteto.CmcSwift.Domain.Core;

namespace Velteto.CmcSwift.Domain.TestSetCapabilities
{
    /// <summary>
    /// Provides information about a test set type and its associated <see cref="ITestSetTypeInfo"/>.
    /// </summary>
    public class TestSetCapability : ITestSetTypeInfo
    {
        #region common properties

        /// <summary>
        /// Used as the separator in group names so a joined name such as "A + B" is not broken
        /// across lines by the UI.
        /// </summary>
        private static readonly char nonBreakingSpace = Convert.ToChar(160);

        /// <summary>
        /// Gets a capability instance for CMC 256plus with analog inputs.
        /// </summary>
        public static TestSetCapability Cmc256Plus { get; }
            = new TestSetCapability(TestSetType.Cmc256Plus);

        /// <summary>
        /// Gets a capability instance for CMC 353 with binary inputs.
        /// </summary>
        public static TestSetCapability Cmc353 { get; }
            = new TestSetCapability(TestSetType.Cmc353, null, AnalogInputsOption.BinaryInputs);

        /// <summary>
        /// Gets a capability instance for CMC 356 with analog inputs.
        /// </summary>
        public static TestSetCapability Cmc356 { get; }
            = new TestSetCapability(TestSetType.Cmc356);

        /// <summary>
        /// Gets a capability instance for CMC 430 with analog inputs.
        /// </summary>
        public static TestSetCapability Cmc430 { get; }
            = new TestSetCapability(TestSetType.Cmc430);

        /// <summary>
        /// Gets a capability instance for CMC 850 with analog inputs.
        /// </summary>
        public static TestSetCapability Cmc850 { get; }
            = new TestSetCapability(TestSetType.Cmc850);

        /// <summary>
        /// Gets a capability instance for CMC 500 with the V/H/X analog output options.
        /// </summary>
        public static TestSetCapability Cmc500VHX { get; }
            = new TestSetCapability(TestSetType.Cmc500, [AnalogOutputOption.V, AnalogOutputOption.H, AnalogOutputOption.X]);

        /// <summary>
        /// Gets a capability instance for CMC 500 with the U/S/X analog output options.
        /// </summary>
        public static TestSetCapability Cmc500USX { get; }
            = new TestSetCapability(TestSetType.Cmc500, [AnalogOutputOption.U, AnalogOutputOption.S, AnalogOutputOption.X]);

        /// <summary>
        /// Gets a capability instance for CMC 500 with the U/H/X analog output options.
        /// </summary>
        public static TestSetCapability Cmc500UHX { get; }
            = new TestSetCapability(TestSetType.Cmc500, [AnalogOutputOption.U, AnalogOutputOption.H, AnalogOutputOption.X]);

        /// <summary>
        /// Gets a capability instance for CMC 500 with the U/S/H analog output options.
        /// </summary>
        public static TestSetCapability Cmc500USH { get; }
            = new TestSetCapability(TestSetType.Cmc500, [AnalogOutputOption.U, AnalogOutputOption.S, AnalogOutputOption.H]);

        /// <summary>
        /// Gets a capability instance for CMC 500 with the U/H/H analog output options.
        /// </summary>
        public static TestSetCapability Cmc500UHH { get; }
            = new TestSetCapability(TestSetType.Cmc500, [AnalogOutputOption.U, AnalogOutputOption.H, AnalogOutputOption.H]);

        /// <summary>
        /// Per-type strategy chosen once in the constructor; groups, mappings, defaults and aux DC
        /// all delegate to it, passing this instance so the answer can depend on the output and
        /// input options.
        /// </summary>
        private readonly TypeCapability typeCapability;

        // Instances need to be obtained through GetCapability.
        private TestSetCapability(
            TestSetType testSetType,
            IReadOnlyList<AnalogOutputOption> analogOutputsOption = null,
            AnalogInputsOption analogInputsOption = AnalogInputsOption.AnalogInputs)
        {
            // These properties must be set before the switch and the GetGroups calls below,
            // because the type capability reads them back from this instance.
            TestSetType = testSetType;
            AnalogOutputsOption = analogOutputsOption;
            AnalogInputsOption = analogInputsOption;

            // Any test set type without a case here throws NotSupportedException, and because the
            // static instances run this constructor, a failure there would break the whole class.
            typeCapability = TestSetType switch
            {
                TestSetType.Cmc256Plus => Cmc256PlusCapability.Instance,
                TestSetType.Cmc353 => Cmc353Capability.Instance,
                TestSetType.Cmc356 => Cmc356Capability.Instance,
                TestSetType.Cmc430 => Cmc430Capability.Instance,
                TestSetType.Cmc850 => Cmc850Capability.Instance,
                TestSetType.Cmc500 => Cmc500Capability.Instance,
                _ => throw new NotSupportedException(TestSetType.ToString())
            };

            // Groups are computed once and cached; GetOutputConfigs compares callers' lists
            // against mappings by sequence, so order matters.
            VOutputGroups = typeCapability.GetGroups(this, SignalType.V);
            IOutputGroups = typeCapability.GetGroups(this, SignalType.I);
            // Callers should treat 0 as "no binary outputs to show" rather than an error.
            BinaryOutputsCount = testSetType == TestSetType.Cmc850 ? 0 : 4; // On CMC850, the binary outputs are internally used and not exposed to the GUI.

            // See CMC430 manual chapter "Binary Inputs"
            BinaryInputsCount = testSetType == TestSetType.Cmc850 ? 0 :
                testSetType == TestSetType.Cmc430 ? 6 : 10;

            (int negative, int positive) = analogInputsOption == AnalogInputsOption.AnalogInputs
                ? (-600, 600)
                : TestSetType == TestSetType.Cmc500 ? (-300, 300) : (0, 300);
            // With analog inputs the DC range is -600..600 V on every type; with binary inputs it
            // is -300..300 V on CMC 500 and 0..300 V on the others, so no negative input voltage
            // there.
            BinaryInputNominalVoltageDC = (negative, positive);

            // AC binary input is only offered on CMC 430 and CMC 500 with analog inputs, as 5..600
            // V; every other combination gets null, which SupportsBinaryInputAC reports as false.
            BinaryInputNominalVoltageAC = (testSetType == TestSetType.Cmc430 || testSetType == TestSetType.Cmc500)
                && analogInputsOption == AnalogInputsOption.AnalogInputs ? (5, 600) : null;

            // Null means the type has no auxiliary DC output; otherwise it holds the nominal min
            // and max.
            SupportsAuxDC = typeCapability.GetSupportsAuxDC(this);
            SupportsSafety = typeCapability.SupportsSafety;
        }
        #endregion

        #region common code

        /// <summary>
        /// Gets the current test set type.
        /// </summary>
        public TestSetType TestSetType { get; }

        /// <summary>
        /// Gets the analog output option. Is null for CMC 356 and older.
        /// </summary>
        public IReadOnlyList<AnalogOutputOption> AnalogOutputsOption { get; }

        /// <summary>
        /// Gets the analog inputs option.
        /// </summary>
        public AnalogInputsOption AnalogInputsOption { get; }

        /// <summary>
        /// Gets the groups of voltage outputs available for this test set type.
        /// </summary>
        public IReadOnlyList<AnalogOutputGroup> VOutputGroups { get; }

        /// <summary>
        /// Gets the groups of current groups available for this test set type.
        /// </summary>
        public IReadOnlyList<AnalogOutputGroup> IOutputGroups { get; }

        /// <summary>
        /// Gets the number of available binary outputs for this test set type.
        /// </summary>
        public int BinaryOutputsCount { get; }

        /// <summary>
        /// Gets the number of available binary inputs for this test set type.
        /// </summary>
        public int BinaryInputsCount { get; }

        /// <summary>
        /// Gets the lower and upper bounds for the electrical voltage in DC mode.
        /// </summary>
        public (double Negative, double Positive) BinaryInputNominalVoltageDC { get; }

        /// <summary>
        /// Gets a value indicating whether this capability supports binary input alternating current.
        /// </summary>
        public bool SupportsBinaryInputAC => BinaryInputNominalVoltageAC != null;

        /// <summary>
        /// Gets the lower and upper bounds for the electrical voltage in AC mode.
        /// </summary>
        public (double Start, double Stop)? BinaryInputNominalVoltageAC { get; }

        /// <summary>
        /// Gets the nominal DC range for the auxiliary DC output.
        /// </summary>
        public (double Min, double Max)? SupportsAuxDC { get; }

        /// <summary>
        /// Gets a value indicating whether the <see cref="TestSetCapability"/> supports safety features.
        /// </summary>
        public bool SupportsSafety { get; }

        /// <summary>
        /// Gets information about test set groups and <see cref="ITestSetTypeInfo"/> and provides <see cref="TestSetCapability"/> for that combination.
        /// </summary>
        public static TestSetCapability GetCapability(ITestSetTypeInfo info)
        {
            // This ordering check relies on the enum placing every type before Cmc500 in an older
            // generation, so reordering TestSetType changes which types may carry output options.
            if (info.TestSetType < TestSetType.Cmc500 && info.AnalogOutputsOption != null)
                throw new ArgumentException($"CMCs prior to CMC500 cannot have the {nameof(info.AnalogOutputsOption)} set.");

            // From CMC 500 on, the output option list is required, because mappings and groups
            // depend on it.
            if (info.TestSetType >= TestSetType.Cmc500 && info.AnalogOutputsOption == null)
                throw new ArgumentException($"CMCs starting with CMC500 generation must provide the {nameof(info.AnalogOutputsOption)} to be set.");

            // One entry per output block, for example U, S, X; any other count is rejected before
            // the lookup below.
            if (info.AnalogOutputsOption != null && info.AnalogOutputsOption.Count != 3)
                throw new ArgumentException($"{nameof(info.AnalogOutputsOption)} must contain exactly 3 items");

            // Only analog-input variants are cached as shared instances; with binary inputs a new
            // instance is built on every call, except that the static Cmc353 is never returned
            // from here.
            if (info.AnalogInputsOption == AnalogInputsOption.AnalogInputs)
            {
                if (info.TestSetType == TestSetType.Cmc256Plus) return Cmc256Plus;
                if (info.TestSetType == TestSetType.Cmc353) return new TestSetCapability(TestSetType.Cmc353);
                if (info.TestSetType == TestSetType.Cmc356) return Cmc356;
                if (info.TestSetType == TestSetType.Cmc430) return Cmc430;
                if (info.TestSetType == TestSetType.Cmc850) return Cmc850;
                if (info.TestSetType == TestSetType.Cmc500)
                {
                    // Matching is by order, so U/H/X and X/H/U are different options; an unmatched
                    // CMC 500 combination falls through to a new instance.
                    if (Cmc500VHX.AnalogOutputsOption.SequenceEqual(info.AnalogOutputsOption)) return Cmc500VHX;
                    if (Cmc500USX.AnalogOutputsOption.SequenceEqual(info.AnalogOutputsOption)) return Cmc500USX;
                    if (Cmc500UHX.AnalogOutputsOption.SequenceEqual(info.AnalogOutputsOption)) return Cmc500UHX;
                    if (Cmc500USH.AnalogOutputsOption.SequenceEqual(info.AnalogOutputsOption)) return Cmc500USH;
                    if (Cmc500UHH.AnalogOutputsOption.SequenceEqual(info.AnalogOutputsOption)) return Cmc500UHH;
                }
            }

            // Reached for binary-input variants and for CMC 500 option lists with no static
            // instance; instances built here are not shared, so compare capabilities by value, not
            // by reference.
            return new TestSetCapability(info.TestSetType, info.AnalogOutputsOption, info.AnalogInputsOption);
        }

        /// <summary>
        /// Gets all available <see cref="AnalogOutputInfo"/> for the specified groups.
        /// </summary>
        public IReadOnlyList<AnalogOutputInfo> GetOutputConfigs(SignalType signalType, IReadOnlyList<AnalogOutputGroup> groups)
        {
            // An empty selection yields an empty list without consulting the mappings.
            if (!groups.Any())
                return Array.Empty<AnalogOutputInfo>();

            // SingleOrDefault throws if two mappings list the same groups in the same order, so
            // each group sequence must appear in at most one mapping per signal type.
            var mapping = GetMappings(signalType)
                .SingleOrDefault(x => x.Groups.SequenceEqual(groups)); // Must match all.
            // An unknown group combination returns an empty list rather than throwing.
            return mapping?.Configs ?? Array.Empty<AnalogOutputInfo>();
        }

        /// <summary>
        /// Gets all available <see cref="AnalogOutputInfo"/> of voltage outputs for the specified <paramref name="groups"/>.
        /// </summary>
        public IReadOnlyList<AnalogOutputInfo> GetVOutputConfigs(IReadOnlyList<AnalogOutputGroup> groups) => GetOutputConfigs(SignalType.V, groups);

        /// <summary>
        /// Gets all available <see cref="AnalogOutputInfo"/> of current outputs for the specified <paramref name="groups"/>.
        /// </summary>
        public IReadOnlyList<AnalogOutputInfo> GetIOutputConfigs(IReadOnlyList<AnalogOutputGroup> groups) => GetOutputConfigs(SignalType.I, groups);

        /// <summary>
        /// Gets the config for given indices.
        /// </summary>
        public AnalogOutputInfo GetConfig(SignalType signalType, int wiringImageIndex) =>
            GetMapping(signalType, wiringImageIndex).Configs.First(x => x.WiringImageIndex == wiringImageIndex);

        /// <summary>
        /// Gets the voltage config for the specified indices.
        /// </summary>
        public AnalogOutputInfo GetVConfig(int wiringImageIndex) => GetConfig(SignalType.V, wiringImageIndex);

        /// <summary>
        /// Gets the current config for the specified indices.
        /// </summary>
        public AnalogOutputInfo GetIConfig(int wiringImageIndex) => GetConfig(SignalType.I, wiringImageIndex);

        /// <summary>
        /// Gets the <see cref="AnalogOutputMapping"/> for given indices.
        /// </summary>
        public AnalogOutputMapping GetMapping(SignalType signalType, int wiringImageIndex) =>
            GetMappings(signalType).SingleOrDefault(x => x.Configs.Any(y => y.WiringImageIndex == wiringImageIndex))
                ?? throw new InvalidOperationException($"Mapping not found for {TestSetType}, {signalType}, {wiringImageIndex}");

        /// <summary>
        /// Gets the voltage <see cref="AnalogOutputMapping"/> for given indices.
        /// </summary>
        public AnalogOutputMapping GetVMapping(int wiringImageIndex) => GetMapping(SignalType.V, wiringImageIndex);

        /// <summary>
        /// Gets the current <see cref="AnalogOutputMapping"/> for given indices.
        /// </summary>
        public AnalogOutputMapping GetIMapping(int wiringImageIndex) => GetMapping(SignalType.I, wiringImageIndex);

        /// <summary>
        /// Gets the default wiring image index for given <paramref name="signalType"/>.
        /// </summary>
        public int GetDefaultWiringImageIndex(SignalType signalType) => typeCapability.GetDefaultConfig(this, signalType).WiringImageIndex;

        /// <summary>
        /// Gets the default voltage wiring image index.
        /// </summary>
        public int GetVDefaultWiringImageIndex() => GetDefaultWiringImageIndex(SignalType.V);

        /// <summary>
        /// Gets the default current wiring image index.
        /// </summary>
        public int GetIDefaultWiringImageIndex() => GetDefaultWiringImageIndex(SignalType.I);

        /// <summary>
        /// Gets the names of the available groups for the given parameters.
        /// </summary>
        /// <param name="signalType">The signal type V or I.</param>
        /// <param name="wiringImageIndex">The wiring image index to identify the selected mapping.</param>
        /// <param name="channelIndex">The channel index to the selected groups.</param>
        /// <returns>A formatted string of the group names.</returns>
        public string GetGroupsName(SignalType signalType, int wiringImageIndex, int channelIndex)
        {
            // Any signal type other than V is treated as current.
            return signalType == SignalType.V
                ? GetVGroupsName(wiringImageIndex, channelIndex)
                : GetIGroupsName(wiringImageIndex, channelIndex);
        }

        /// <summary>
        /// Gets the voltage groups names for the given parameters.
        /// </summary>
        /// <param name="wiringImageIndex">The wiring image index to identify the selected mapping.</param>
        /// <param name="channelIndex">The channel index to the selected groups.</param>
        /// <returns>A formatted string of the group names.</returns>
        public string GetVGroupsName(int wiringImageIndex, int channelIndex)
        {
            // A non-null custom name from the type capability replaces the generic joined group
            // names, and channelIndex only matters there.
            var custom = typeCapability.GetCustomVGroupsName(this, wiringImageIndex, channelIndex);
            if (custom != null) return custom;
            // Example: groups named "A" and "B" give "A + B", with non-breaking spaces around the
            // plus sign.
            return string.Join(nonBreakingSpace + "+" + nonBreakingSpace, GetVMapping(wiringImageIndex).Groups.Select(x => x.Name));
        }

        /// <summary>
        /// Gets the current groups names for the given parameters.
        /// </summary>
        /// <param name="wiringImageIndex">The wiring image index to identify the selected mapping.</param>
        /// <param name="channelIndex">The channel index to the selected groups.</param>
        /// <returns>A formatted string of the group names.</returns>
        public string GetIGroupsName(int wiringImageIndex, int channelIndex)
        {
            // We do not have scenarios where we have custom group names for Current.
            return string.Join(nonBreakingSpace + "+" + nonBreakingSpace, GetIMapping(wiringImageIndex).Groups.Select(x => x.Name));
        }

        /// <summary>
        /// Verifies if a given pair of <paramref name="vWiringImageIndices"/> and <paramref name="iWiringImageIndices"/> can be selected together.
        /// </summary>
        /// <param name="vWiringImageIndices">The selected voltage wiring image indices.</param>
        /// <param name="iWiringImageIndices">The selected current wiring image indices.</param>
        /// <returns>True if the voltage and current indices exist. This does NOT mean they are compatible with each other!</returns>
        public bool VerifySelectedIndices(IEnumerable<int> vWiringImageIndices, IEnumerable<int> iWiringImageIndices)
        {
            // Mappings are fetched once per call, not once per index.
            var vMappings = GetVMappings();
            var iMappings = GetIMappings();
            // This is only an existence check; the shared-group conflict check is done in
            // CheckSelectedIndices.
            return vWiringImageIndices.All(wii => vMappings.Any(x => x.Configs.Any(y => y.WiringImageIndex == wii)))
                && iWiringImageIndices.All(wii => iMappings.Any(x => x.Configs.Any(y => y.WiringImageIndex == wii)));
        }

        /// <summary>
        /// Checks if the given voltage and current indices can be selected together, and throws if not.
        /// </summary>
        /// <param name="vWiringImageIndices">The selected voltage wiring image indices.</param>
        /// <param name="iWiringImageIndices">The selected current wiring image indices.</param>
        public void CheckSelectedIndices(IReadOnlyList<int> vWiringImageIndices, IReadOnlyList<int> iWiringImageIndices)
        {
            // GetVMapping throws InvalidOperationException for an unknown index, so this also
            // rejects indices that do not exist.
            var vCached = vWiringImageIndices.Select(GetVMapping).ToArray();
            var iCached = iWiringImageIndices.Select(GetIMapping).ToArray();

            var uniqueGroups = vCached.Concat(iCached).SelectMany(x => x.Groups).ToArray();
            // Distinct relies on AnalogOutputGroup equality, so duplicates are judged by that
            // type's equality.
            if (uniqueGroups.Length != uniqueGroups.Distinct().Count())
            {
                throw new InvalidOperationException(
                    $"Inconsistent selected analog output indices V[{string.Join(", ", vWiringImageIndices)}], I[{string.Join(", ", iWiringImageIndices)}]");
            }
        }
        #endregion

        #region helper

        /// <summary>
        /// Gets all available voltage <see cref="AnalogOutputMapping"/>.
        /// </summary>
        internal IReadOnlyList<AnalogOutputMapping> GetVMappings() => GetMappings(SignalType.V);

        /// <summary>
        /// Gets all available current <see cref="AnalogOutputMapping"/>.
        /// </summary>
        internal IReadOnlyList<AnalogOutputMapping> GetIMappings() => GetMappings(SignalType.I);

        /// <summary>
        /// Mappings are recomputed by the type capability on every call and are not cached here.
        /// </summary>
        private IReadOnlyList<AnalogOutputMapping> GetMappings(SignalType signalType) => typeCapability.GetMappings(this, signalType);
        #endregion
    }
}
