/*
 * Extension helpers that turn test-set, signal and contact enums and analog output objects into
 * short labels for display. An enum value that no switch arm covers throws NotSupportedException
 * carrying the value's name. The label for an analog output signal looks up the test set's
 * capability through the service locator to name the channel group, and a system label joins the
 * labels of its signals.
 */
using System;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.DomainComposition;
using Velteto.CmcSwift.Domain.Core;
using System.Linq;
using Velteto.CmcSwift.Applications.Properties;

namespace Velteto.CmcSwift.Applications.Services;

public static class DisplayHelper
{
    /// <summary>
    /// Each known test set type maps to a fixed label. Any other value, such as one added to the
    /// enum later, throws instead of showing a blank.
    /// </summary>
    public static string ToDisplay(this TestSetType testSetType) => 
        testSetType switch
        {
            TestSetType.Cmc256Plus => "CMC 256plus",
            TestSetType.Cmc353 => "CMC 353",
            TestSetType.Cmc356 => "CMC 356",
            TestSetType.Cmc430 => "CMC 430",
            TestSetType.Cmc850 => "CMC 850",
            TestSetType.Cmc500 => "CMC 500",
            _ => throw new NotSupportedException(testSetType.ToString())
        };
    
    /// <summary>
    /// Only V gives "V". Every other signal type is shown as current, "I".
    /// </summary>
    public static string ToDisplay(this SignalType signalType) => (signalType == SignalType.V ? "V" : "I");
    
    /// <summary>
    /// The unit counterpart of ToDisplay: volts for V, amperes for anything else.
    /// </summary>
    public static string ToUnitDisplay(this SignalType signalType) => (signalType == SignalType.V ? "V" : "A");
    
    /// <summary>
    /// A lone channel is labelled by its signal letter. Otherwise the zero-based index becomes a
    /// one-based "L" label, so channelIndex 2 of 3 gives "L3".
    /// </summary>
    public static string ChannelToDisplay(SignalType signalType, int channelsCount, int channelIndex) => 
        channelsCount == 1 ? signalType.ToDisplay() : ("L" + (channelIndex + 1));

    public static string ToSignalDisplay(this AnalogOutputInfo info)
    {
        // A two-channel output is shown as one combined entry, for example "1 x {MaxRmsOutput} A"
        // for a current output. Any other channel count falls back to the output's own name.
        if(info.ChannelsCount == 2)
        {
            return $"1 x {info.MaxRmsOutput} {info.SignalType.ToUnitDisplay()}";
        }
        return info.Name;
    }
    
    public static string ToDisplay(this IAnalogOutputSignal signal)
    {
        // The capability provider is resolved for this particular signal, so the group name comes
        // from the test set that owns it.
        var capability = ServiceLocator.Get<ITestSetCapabilityProvider>(signal).Capability;
        
        var group = capability.GetGroupsName(signal.SignalType, signal.Config.WiringImageIndex, signal.ConfigChannelIndex);
        // The result is the signal letter followed by the group in brackets, for example "I
        // (group)".
        return $"{signal.SignalType.ToDisplay()} ({group})";
    }

    public static string ToDisplay(this AnalogOutputSystem system)
    {
        // Each signal of the system is labelled with the overload above, and the labels are joined
        // with ", ".
        return string.Join(", ", system.Signals.Select(x=>x.Signal.ToDisplay()));
    }

    public static string ToDisplay(this BinaryContactType contactType)
    {
        // Labels come from localized resources. Wet contacts use the DC resource string.
        return contactType switch
        {
            BinaryContactType.Dry => Resources.BinaryContactDry,
            BinaryContactType.Wet => Resources.BinaryContactDC,
            BinaryContactType.AC => Resources.BinaryContactAC,
            _ => throw new NotSupportedException(contactType.ToString())
        };
    }
}
