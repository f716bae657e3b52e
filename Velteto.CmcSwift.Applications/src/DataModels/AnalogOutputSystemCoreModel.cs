/*
 * Base for models that show an analog output system as lists of per-signal display texts. The
 * constructor walks System.Signals once and stores a group name and a config name for each signal,
 * in the same order. Both names are looked up through the test set capability for that signal's
 * config, and the lists are not rebuilt afterwards. The nested comparer orders systems with two or
 * more signals first, then single voltage signals, then other single signals.
 */
using Velteto.CmcSwift.Domain;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetCapabilities;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.CmcSwift.Domain.TestSystems;
using Velteto.CmcSwift.Applications.Services;
using Velteto.CmcSwift.Applications.Properties;
using Velteto.DomainComposition;
using System.Waf.Foundation;

namespace Velteto.CmcSwift.Applications.DataModels;
public abstract class AnalogOutputSystemCoreModel : Model
{
    protected AnalogOutputSystemCoreModel(AnalogOutputSystem system)
    {
        this.System = system;
        List<string> groupNames = new List<string>();
        List<string> configNames = new List<string>();
        foreach (SystemSignal signal in system.Signals)
        {
            groupNames.Add(AnalogOutputSystemCoreModel.GetGroupName(signal.Signal));
            configNames.Add(AnalogOutputSystemCoreModel.GetConfigName(signal.Signal));
        }
        this.GroupNames = groupNames;
        this.ConfigNames = configNames;
    }

    public AnalogOutputSystem System { get; }

    public IReadOnlyList<string> GroupNames { get; }

    public IReadOnlyList<string> ConfigNames { get; }

    private static string GetGroupName(IAnalogOutputSignal signal)
    {
        TestSetCapability testSetCapability = ServiceLocator.Get<ITestSetCapabilityProvider>(signal.Config).Capability;
        string groupsName = testSetCapability.GetGroupsName(signal.SignalType, signal.Config.WiringImageIndex, signal.ConfigChannelIndex);
        string str = "| " + Resources.Output + " " + groupsName;
        if (signal.Config.ZeroConfig != null)
        {
            // The neutral part always uses channel index 0 of the zero config, whatever the zero
            // channel number is.
            string neutralGroupsName = testSetCapability.GetGroupsName(signal.SignalType, signal.Config.ZeroConfig.WiringImageIndex, 0);
            return str + " + " + neutralGroupsName;
        }
        else
            return str;
    }

    private static string GetConfigName(IAnalogOutputSignal signal)
    {
        string str = DisplayHelper.ToSignalDisplay(ServiceLocator.Get<ITestSetCapabilityProvider>(signal.Config).Capability.GetConfig(signal.SignalType, signal.Config.WiringImageIndex));
        if (signal.Config.ZeroConfig != null)
        {
            // Uses Resources.VNauto for voltage signals and Resources.INauto otherwise, the same
            // rule AnalogOutputSignalModel applies.
            string resiOutVoltage = signal.SignalType == SignalType.V ? Resources.VNauto : Resources.INauto;
            str = str + " " + resiOutVoltage;
        }
        return str;
    }

    internal sealed class Comparer : IComparer<AnalogOutputSystemCoreModel>
    {
        public static AnalogOutputSystemCoreModel.Comparer Default { get; } = new AnalogOutputSystemCoreModel.Comparer();

        public int Compare(AnalogOutputSystemCoreModel x, AnalogOutputSystemCoreModel y) => AnalogOutputSystemCoreModel.Comparer.GetOrder(x).CompareTo(AnalogOutputSystemCoreModel.Comparer.GetOrder(y));

        internal static int GetOrder(AnalogOutputSystemCoreModel obj)
        {
            // Null also ranks 0, and a non-null system needs at least one signal, since First
            // throws on an empty list. Example: a two-signal system gives 0, a single voltage
            // signal 1, and a single non-voltage signal 2.
            if (obj == null || obj.System.Signals.Count >= 2)
                return 0;
            return obj.System.Signals.First().Signal.SignalType != SignalType.V ? 2 : 1;
        }
    }
}
