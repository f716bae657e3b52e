/*
 * Holds the configuration for the selected test set: voltage and current output wiring lists,
 * binary input and output lists, debounce and deglitch times, and the auxiliary DC voltage.
 * Capability is looked up from the current TestSet on every read, and InitConfigs rebuilds the
 * lists against it whenever the test set's type or analog options change. It resets the analog
 * outputs to one default each and drops binary entries the new hardware cannot support.
 * OnInitialize must run before use: it restores signal types after deserialization, attaches the
 * handlers that reject wrongly typed analog outputs, and seeds defaults for a new configuration.
 * The constructor registers the instance as the ITestSetCapabilityProvider in the ServiceLocator.
 */
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.Units;
using Velteto.DomainComposition;
using Velteto.Quantities;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Waf.Foundation;
using System.Runtime.Serialization;

namespace Velteto.CmcSwift.Domain.TestSetConfigs;

[DataContract]
public class TestSetConfig : Composite, ITestSetCapabilityProvider
{
    [DataMember]
    private readonly ContainedList<AnalogOutputConfig> vOutputConfigs;

    [DataMember]
    private readonly ContainedList<AnalogOutputConfig> iOutputConfigs;

    [DataMember]
    private readonly ContainedList<BinaryInputConfig> binaryInputConfigs;

    [DataMember]
    private readonly ContainedList<BinaryOutputConfig> binaryOutputConfigs;

    [DataMember]
    private TestSet testSet;

    [DataMember]
    private readonly Quantity<Second> debounceTime;

    [DataMember]
    private readonly Quantity<Second> deglitchTime;

    [DataMember]
    private readonly Quantity<Volt> auxDCVoltage;

    public TestSetConfig(bool isDeserializing)
        : base(isDeserializing)
    {
        vOutputConfigs = new ContainedList<AnalogOutputConfig>(this);
        iOutputConfigs = new ContainedList<AnalogOutputConfig>(this);
        binaryInputConfigs = new ContainedList<BinaryInputConfig>(this);
        binaryOutputConfigs = new ContainedList<BinaryOutputConfig>(this);

        // Starts with a placeholder test set (no serial number) of type Cmc256Plus, the same
        // values the serialization constructor of TestSet uses.
        testSet = NewContained(new TestSet(isDeserializing, TestSetType.Cmc256Plus, null, null, null, AnalogInputsOption.AnalogInputs));

        // Debounce defaults to 3 ms and deglitch to 0; both are limited to the range 0 to 25.6 ms.
        debounceTime = new(0.003) { MinValue = 0, MaxValue = 25.6e-3 };
        deglitchTime = new(0) { MinValue = 0, MaxValue = 25.6e-3 };
        auxDCVoltage = new();

        // Adds a cross-field rule tied to both quantities, so a change to either one re-checks
        // that debounce is not below deglitch.
        QuantityValidationRule.CreateAndAdd(ValidateDebounceDeglitch, DebounceTime, DeglitchTime);

        ServiceLocator.Add<ITestSetCapabilityProvider>(this, this);
    }

    // Required for Serialize/Deserialize.
    private TestSetConfig()
        : this(true)
    {
    }

    [Contained]
    public TestSet TestSet
    {
        get { return testSet; }
        set
        {
            if (testSet == value)
            {
                // Do nothing.
                return;
            }

            var oldTestSet = testSet;
            testSet = value;

            // Only a change of type or analog options rebuilds the lists and switches the
            // MultiVolt and MultiAmpere unit definitions to their secondary unit. A new serial
            // number or name on otherwise equal hardware keeps the current configuration, though
            // PropertyChanged is still raised.
            if (!TestSet.IsTypeAndOptionsEqual(oldTestSet, testSet))
            {
                UnitDefinition<MultiVolt>.Instance.Active = UnitDefinition<MultiVolt>.Instance.Secondary;
                UnitDefinition<MultiAmpere>.Instance.Active = UnitDefinition<MultiAmpere>.Instance.Secondary;

                InitConfigs();
            }

            RaisePropertyChanged(nameof(TestSet));
        }
    }

    public ContainedList<AnalogOutputConfig> VOutputConfigs => vOutputConfigs;

    public ContainedList<AnalogOutputConfig> IOutputConfigs => iOutputConfigs;

    public ContainedList<BinaryInputConfig> BinaryInputConfigs => binaryInputConfigs;

    public ContainedList<BinaryOutputConfig> BinaryOutputConfigs => binaryOutputConfigs;

    public TestSetCapability Capability => TestSetCapability.GetCapability(this.TestSet);

    public Quantity<Second> DebounceTime => debounceTime;

    public Quantity<Second> DeglitchTime => deglitchTime;

    public Quantity<Volt> AuxDCVoltage => auxDCVoltage;

    public void AddVOutputConfigSorted(AnalogOutputConfig config)
    {
        AddSorted(vOutputConfigs, config, SignalType.V);
    }

    public void AddIOutputConfigSorted(AnalogOutputConfig config)
    {
        AddSorted(iOutputConfigs, config, SignalType.I);
    }

    private void AddSorted(IList<AnalogOutputConfig> configs, AnalogOutputConfig config, SignalType signalType)
    {
        if (config.SignalType != signalType)
        {
            throw new InvalidOperationException("Missmatch of signal type.");
        }

        // Each config is keyed by the concatenated group names of its wiring mapping. The new
        // config is appended last, and OrderBy is stable, so among equal keys it lands after the
        // existing ones. Example: existing keys "A" and "C" plus a new "B" sort to A, B, C, so the
        // config is inserted at index 1. The index is only right while the list is already in key
        // order.
        var items = configs
            .Select(x => Key(x, Capability.GetMapping(signalType, x.WiringImageIndex)))
            .Concat([Key(config, Capability.GetMapping(signalType, config.WiringImageIndex))])
            .OrderBy(x => x.Item1)
            .ToArray();
        var index = items.IndexOf(items.First(x => x.Item2 == config));

        configs.Insert(index, config);
    }

    public void CheckAnalogOutputConfigs()
    {
        Capability.CheckSelectedIndices(VOutputConfigs.Select(x => x.WiringImageIndex).ToArray(), IOutputConfigs.Select(x => x.WiringImageIndex).ToArray());
    }

    private void InitConfigs()
    {
        // Deferring notifications means listeners see the lists only after the clear-and-refill,
        // never in the empty state between.
        using (iOutputConfigs.DeferCollectionChangedNotifications())
        using (vOutputConfigs.DeferCollectionChangedNotifications())
        {
            vOutputConfigs.Clear();
            iOutputConfigs.Clear();
            vOutputConfigs.Add(new AnalogOutputConfig(false, SignalType.V, Capability.GetVDefaultWiringImageIndex()));
            iOutputConfigs.Add(new AnalogOutputConfig(false, SignalType.I,  Capability.GetIDefaultWiringImageIndex()));
        }

        // Indices are compared against the capability counts, so an index equal to the count is
        // kept. ToArray takes a snapshot of the matches so removing items does not alter the
        // sequence being enumerated.
        foreach (var item in binaryOutputConfigs.Where(x => x.Index > Capability.BinaryOutputsCount).ToArray())
        {
            binaryOutputConfigs.Remove(item);
        }

        // Binary inputs are also removed when they use the AC contact type and the new hardware
        // does not support AC inputs.
        foreach (var item in binaryInputConfigs.Where(x =>
            x.Index > Capability.BinaryInputsCount || (!Capability.SupportsBinaryInputAC && x.BinaryContactType == BinaryContactType.AC)).ToArray())
        {
            binaryInputConfigs.Remove(item);
        }

        foreach (var item in binaryInputConfigs)
        {
            item.UpdateNominalVoltageRange();
        }

        UpdateAuxDCValidation();
    }

    private void UpdateAuxDCValidation()
    {
        // SupportsAuxDC is a nullable pair of minimum and maximum; when it is null, both bounds
        // become null.
        auxDCVoltage.MinValue = Capability.SupportsAuxDC?.Item1;
        auxDCVoltage.MaxValue = Capability.SupportsAuxDC?.Item2;

        // Only the lower bound is enforced here by raising the value; a value above the new
        // maximum is left unchanged.
        if (auxDCVoltage.Value < auxDCVoltage.MinValue)
        {
            auxDCVoltage.Value = auxDCVoltage.MinValue.Value;
        }
    }

    private IEnumerable<string> ValidateDebounceDeglitch(ValidationContext context)
    {
        // Equal times pass; e.g. debounce 3 ms with deglitch 5 ms fails. Returning null means no
        // errors.
        if (DebounceTime.Value < DeglitchTime.Value)
        {
            return new[] { Properties.Resources.DebounceMustBeGreater };
        }

        return null;
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();

        // After deserialization, each analog output config gets the signal type of the list
        // holding it, before the type-checking handlers are attached.
        if (IsDeserialized)
        {
            foreach (var item in vOutputConfigs)
            {
                item.SignalType = SignalType.V;
            }
            foreach (var item in iOutputConfigs)
            {
                item.SignalType = SignalType.I;
            }
        }

        vOutputConfigs.CollectionChanged += (s, e) => CheckSignalType(e.NewItems, SignalType.V);
        iOutputConfigs.CollectionChanged += (s, e) => CheckSignalType(e.NewItems, SignalType.I);

        UpdateAuxDCValidation();

        // A new configuration gets default analog outputs from InitConfigs, plus binary output 1
        // and binary inputs 1 and 2.
        if (!IsDeserialized)
        {
            InitConfigs();
            binaryOutputConfigs.Add(new BinaryOutputConfig(false, 1));
            binaryInputConfigs.Add(new BinaryInputConfig(false, 1));
            binaryInputConfigs.Add(new BinaryInputConfig(false, 2));
        }
    }

    internal static (string, AnalogOutputConfig) Key(AnalogOutputConfig config, AnalogOutputMapping mapping)
    {
        // Group names are joined without a separator, so groups "A" and "B" give the key "AB".
        return (string.Join("", mapping.Groups.Select(x => x.Name)), config);
    }

    internal static void CheckSignalType(System.Collections.IList newItems, SignalType expected)
    {
        // NewItems is null for collection changes that add nothing, so that case is treated as an
        // empty list.
        foreach (AnalogOutputConfig config in newItems ?? Array.Empty<AnalogOutputConfig>())
        {
            if (config.SignalType != expected)
            {
                throw new InvalidOperationException($"{nameof(AnalogOutputConfig)} has the wrong signal type");
            }
        }
    }
}
