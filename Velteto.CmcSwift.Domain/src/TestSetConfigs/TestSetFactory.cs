/*
 * Creates TestSet instances whose analog input and output options come from the matching
 * TestSetCapability presets. Only the Cmc500 path reads a device-options string. It picks the
 * capability from the first dash-separated token and lets a second token override the analog
 * inputs option. The other methods pass no device options, and with their default null serial
 * number they produce placeholder test sets.
 */
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using System;
using System.Linq;

namespace Velteto.CmcSwift.Domain.TestSetConfigs;

public static class TestSetFactory
{
    public static TestSet CreateCmc500(string serialNumber, string deviceOptions, string name = null)
    {
        ArgumentException.ThrowIfNullOrEmpty(deviceOptions, nameof(deviceOptions));

        // Example: "USX-1B" splits into "USX" and "1B"; the first token selects the capability,
        // and because the second character of "1B" is 'B', the inputs option becomes BinaryInputs.
        var tokens = deviceOptions.Split('-');

        // Any first token other than the five listed throws ArgumentException, naming the full
        // options string.
        var capability = tokens.FirstOrDefault() switch
        {
            "VHX" => TestSetCapability.Cmc500VHX,
            "USX" => TestSetCapability.Cmc500USX,
            "UHX" => TestSetCapability.Cmc500UHX,
            "USH" => TestSetCapability.Cmc500USH,
            "UHH" => TestSetCapability.Cmc500UHH,
            _ => throw new ArgumentException($"Unsupported {nameof(deviceOptions)}: {deviceOptions}", nameof(deviceOptions))
        };

        var analogInputsOption = capability.AnalogInputsOption;
        // Without a second token of at least two characters, the capability's own inputs option is
        // kept; any character other than 'B' in that position selects AnalogInputs.
        if (tokens.Length >= 2 && tokens[1].Length >= 2)
        {
            analogInputsOption = tokens[1][1] == 'B' ? AnalogInputsOption.BinaryInputs : AnalogInputsOption.AnalogInputs;
        }

        return new TestSet(false, TestSetType.Cmc500, serialNumber, deviceOptions, capability.AnalogOutputsOption, analogInputsOption, name);
    }

    public static TestSet CreateCmc430(string serialNumber = null, string name = null)
    {
        return new TestSet(false, TestSetType.Cmc430, serialNumber, null, TestSetCapability.Cmc430.AnalogOutputsOption, TestSetCapability.Cmc430.AnalogInputsOption, name);
    }

    public static TestSet CreateCmc356(string serialNumber = null, string name = null)
    {
        return new TestSet(false, TestSetType.Cmc356, serialNumber, null, TestSetCapability.Cmc356.AnalogOutputsOption, TestSetCapability.Cmc356.AnalogInputsOption, name);
    }

    public static TestSet CreateCmc353(string serialNumber = null, string name = null)
    {
        return new TestSet(false, TestSetType.Cmc353, serialNumber, null, TestSetCapability.Cmc353.AnalogOutputsOption, TestSetCapability.Cmc353.AnalogInputsOption, name);
    }

    public static TestSet CreateCmc256Plus(string serialNumber = null, string name = null)
    {
        return new TestSet(false, TestSetType.Cmc256Plus, serialNumber, null, TestSetCapability.Cmc256Plus.AnalogOutputsOption, TestSetCapability.Cmc256Plus.AnalogInputsOption, name);
    }
}
