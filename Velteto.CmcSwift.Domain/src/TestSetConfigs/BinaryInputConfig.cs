/*
 * Describes one binary input: a 1-based index, a contact type that defaults to Dry, and a nominal
 * voltage quantity that starts at 220. The min and max of that quantity are taken from the test
 * set capability for the current contact type. The capability provider is fetched only in
 * OnAttached. Before that, changing the contact type or reading Capability throws
 * InvalidOperationException. The static UpdateNominalVoltageRange applies the same bounds to any
 * QuantityBase.
 */
using System.Runtime.Serialization;
using Velteto.DomainComposition;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.Units;
using Velteto.Quantities;

namespace Velteto.CmcSwift.Domain.TestSetConfigs
{
    [DataContract]
    public class BinaryInputConfig : Composite
    {
        [DataMember]
        private readonly int index;
        [DataMember]
        private BinaryContactType binaryContactType;
        [DataMember]
        private readonly Quantity<Volt> nominalVoltage;
        /// <summary>
        /// Not serialized; it stays null until OnAttached runs.
        /// </summary>
        private ITestSetCapabilityProvider? testSetCapabilityProvider;

        public BinaryInputConfig(bool isDeserializing, int index) : base(isDeserializing)
        {
            // Index is 1-based, so 0 or a negative value throws ArgumentOutOfRangeException.
            ArgumentOutOfRangeException.ThrowIfLessThan(index, 1);
            this.index = index;
            // Starts at the default of 220; range limits are set later, when the config is
            // attached.
            nominalVoltage = new Quantity<Volt>(DefaultNominalVoltage);
            binaryContactType = DefaultBinaryContactType;
        }

        /// <summary>
        /// Parameterless constructor: delegates as deserializing, with index 1.
        /// </summary>
        private BinaryInputConfig() : this(true, 1)
        { }

        public int Index => index;

        public static double DefaultNominalVoltage => 220;

        public static BinaryContactType DefaultBinaryContactType => BinaryContactType.Dry;

        public BinaryContactType BinaryContactType
        {
            get => binaryContactType;
            set
            {
                // The checks run before the field is assigned, so an unsupported AC value throws
                // and is not stored.
                if (value != binaryContactType)
                {
                    // Assigning the current value skips both checks and succeeds even before
                    // attachment. Any real change needs the provider.
                    if (testSetCapabilityProvider == null)
                    {
                        throw new InvalidOperationException($"{nameof(testSetCapabilityProvider)} must not be null");
                    }
                    // Only AC is checked against the capability; every other contact type passes.
                    if (!testSetCapabilityProvider.Capability.SupportsBinaryInputAC && value == BinaryContactType.AC)
                    {
                        throw new NotSupportedException("Binary input AC is not supported by this test set");
                    }
                }
                // The voltage range is recomputed only when the stored value actually changed.
                if (SetProperty(ref binaryContactType, value))
                {
                    UpdateNominalVoltageRange();
                }
            }
        }

        public Quantity<Volt> NominalVoltage => nominalVoltage;

        private TestSetCapability Capability =>
            (testSetCapabilityProvider ?? throw new InvalidOperationException($"{nameof(testSetCapabilityProvider)} must not be null")).Capability;

        protected override void OnAttached()
        {
            base.OnAttached();
            // The provider is looked up once the config is attached. The range is then applied
            // straight away, so the existing contact type gets matching bounds.
            testSetCapabilityProvider = ServiceLocator.Get<ITestSetCapabilityProvider>(this);
            UpdateNominalVoltageRange();
        }

        internal void UpdateNominalVoltageRange()
        {
            UpdateNominalVoltageRange(NominalVoltage, BinaryContactType, Capability);
        }

        public override string ToString() => $"{nameof(BinaryInputConfig)} BinInIdx:{Index}";

        /// <summary>
        /// The contact type selects a tuple: AC uses the nullable AC tuple and throws if the
        /// capability has none. Every other type uses the DC tuple. Item1 becomes MinValue and
        /// Item2 becomes MaxValue. For example, Dry sets MinValue to the DC Item1 and MaxValue to
        /// the DC Item2.
        /// </summary>
        public static void UpdateNominalVoltageRange(QuantityBase nominalVoltage, BinaryContactType contactType, TestSetCapability capability)
        {
            nominalVoltage.MinValue = contactType == BinaryContactType.AC
                ? (capability.BinaryInputNominalVoltageAC ?? throw new InvalidOperationException($"{nameof(capability.BinaryInputNominalVoltageAC)} must not be null when {nameof(contactType)} == {nameof(BinaryContactType.AC)}")).Item1
                : capability.BinaryInputNominalVoltageDC.Item1;
            nominalVoltage.MaxValue = contactType == BinaryContactType.AC
                ? (capability.BinaryInputNominalVoltageAC ?? throw new InvalidOperationException($"{nameof(capability.BinaryInputNominalVoltageAC)} must not be null when {nameof(contactType)} == {nameof(BinaryContactType.AC)}")).Item2
                : capability.BinaryInputNominalVoltageDC.Item2;
        }
    }
}
