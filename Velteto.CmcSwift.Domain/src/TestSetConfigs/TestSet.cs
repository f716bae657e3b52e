/*
 * Represents one test set by its type, serial number, device options and analog input and output
 * options, all fixed at construction; only Name and IsAvailable can change afterwards.
 * IsTypeAndOptionsEqual compares two instances by type and analog options alone, ignoring serial
 * number, name and device options, so callers can tell whether swapping test sets changes the
 * hardware they configure against.
 */
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.DomainComposition;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Waf.Foundation;
using System.Runtime.Serialization;

namespace Velteto.CmcSwift.Domain.TestSetConfigs;

[DataContract]
public class TestSet : Composite, ITestSetTypeInfo
{
    [DataMember]
    private readonly TestSetType testSetType;

    [DataMember]
    private readonly string serialNumber;

    [DataMember]
    private readonly string deviceOptions;

    [DataMember]
    private readonly AnalogOutputOption[] analogOutputsOption;

    [DataMember]
    private readonly AnalogInputsOption analogInputsOption;

    [DataMember]
    private string name;

    private bool isAvailable;

    public TestSet(
        bool isDeserializing,
        TestSetType testSetType,
        string serialNumber,
        string deviceOptions,
        IReadOnlyList<AnalogOutputOption> analogOutputsOption,
        AnalogInputsOption analogInputsOption,
        string name = null)
        : base(isDeserializing)
    {
        this.testSetType = testSetType;
        this.serialNumber = serialNumber;
        this.deviceOptions = deviceOptions;
        // Copies the outputs into an array so later changes to the caller's list do not reach this
        // instance; a null list stays null.
        this.analogOutputsOption = analogOutputsOption?.ToArray();
        this.analogInputsOption = analogInputsOption;
        this.name = name;
    }

    // Required for Serialize/Deserialize.
    private TestSet()
        : this(true, TestSetType.Cmc256Plus, null, null, null, AnalogInputsOption.AnalogInputs)
    {
    }

    public TestSetType TestSetType => testSetType;

    public string SerialNumber => serialNumber;

    public string DeviceOptions => deviceOptions;

    public IReadOnlyList<AnalogOutputOption> AnalogOutputsOption => analogOutputsOption;

    public AnalogInputsOption AnalogInputsOption => analogInputsOption;

    /// <summary>
    /// A test set without a serial number counts as a placeholder, as with the parameterless
    /// constructor or the factory defaults.
    /// </summary>
    public bool IsPlaceholder => string.IsNullOrEmpty(SerialNumber);

    public string Name
    {
        get { return name; }
        set { SetProperty(ref name, value); }
    }

    public bool IsAvailable
    {
        get => isAvailable;
        set
        {
            // Throws only when SetProperty reports a change, so assigning a placeholder its
            // current value passes without error.
            if (SetProperty(ref isAvailable, value) && IsPlaceholder)
            {
                throw new InvalidOperationException("Must not change for Placeholder");
            }
        }
    }

    public override string ToString()
    {
        // Joins type and serial with a colon, e.g. type Cmc430 with serial "X1" gives "Cmc430:X1";
        // the invariant culture keeps the text independent of the user's locale.
        return string.Format(CultureInfo.InvariantCulture, "{0}:{1}", TestSetType, SerialNumber);
    }

    public static bool IsTypeAndOptionsEqual(TestSet t1, TestSet t2)
    {
        // Two null lists count as equal and exactly one null list as unequal; otherwise the items
        // must match in the same order.
        static bool EqualAnalogOutputOption(IReadOnlyList<AnalogOutputOption> x, IReadOnlyList<AnalogOutputOption> y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.SequenceEqual(y);
        }

        // Both arguments are dereferenced, so neither may be null; serial number, device options
        // and name play no part.
        return t1.TestSetType == t2.TestSetType
            && EqualAnalogOutputOption(t1.AnalogOutputsOption, t2.AnalogOutputsOption)
            && t1.AnalogInputsOption == t2.AnalogInputsOption;
    }
}
