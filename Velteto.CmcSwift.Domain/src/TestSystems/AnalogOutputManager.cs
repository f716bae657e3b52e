using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Waf.Foundation;
using Velteto.CmcSwift.Domain.Core;
using Velteto.CmcSwift.Domain.TestSetConfigs;
using Velteto.CmcSwift.Domain.TestSignals;
using Velteto.DomainComposition;

namespace Velteto.CmcSwift.Domain.TestSystems;

[DataContract]
public class AnalogOutputManager : Composite
{
    [DataMember]
    private readonly ContainedList<AnalogOutputSystem> systems;

    public AnalogOutputManager(bool isDeserializing, SignalPool signalPool)
        : base(isDeserializing)
    {
        SignalPool = signalPool;
        systems = new(this);
    }

    /// <summary>
    /// Used for deserialization; SignalPool stays null until assigned, and UpdateSystems reads it.
    /// </summary>
    private AnalogOutputManager()
        : this(true, null)
    {
    }

    internal SignalPool SignalPool { get; set; }

    public IReadOnlyContainedList<AnalogOutputSystem> Systems => systems;

    public event EventHandler<AnalogOutputSystemChangedEventArgs> Splitting;
    public event EventHandler<AnalogOutputSystemChangedEventArgs> Splitted;
    public event EventHandler<AnalogOutputSystemChangedEventArgs> Combining;
    public event EventHandler<AnalogOutputSystemChangedEventArgs> Combined;

    /// <summary>
    /// True only for exactly two single-signal systems, one V and one I, both with three channels.
    /// The All check runs first, so Signals[0] is never read from an empty system; an empty
    /// selection passes All but fails the count of two.
    /// </summary>
    public static bool CanCombine(IReadOnlyList<AnalogOutputSystem> selectedSystems)
    {
        return
            selectedSystems.All(x => x.Signals.Count == 1) &&
            selectedSystems.Count == 2 && selectedSystems.Count(x => x.Signals[0].Signal.SignalType == SignalType.I) == 1 &&
            selectedSystems.Count(x => x.Signals[0].Signal.SignalType == SignalType.V) == 1 &&
            selectedSystems.Count(x => x.Signals[0].Signal.ChannelsCount == 3) == 2;
    }

    public void Combine(IReadOnlyList<AnalogOutputSystem> selectedSystems)
    {
        Combining?.Invoke(this, new(selectedSystems));
        CombineCore(systems, selectedSystems);
        Combined?.Invoke(this, new(selectedSystems));
    }

    /// <summary>
    /// Takes any list, so UpdateSystems can use it on a fresh list before merging. The new system
    /// holds the signals in selection order and goes to the front, where Split expects multi-signal
    /// systems to be.
    /// </summary>
    private void CombineCore(IList<AnalogOutputSystem> systemsList, IReadOnlyList<AnalogOutputSystem> selectedSystems)
    {
        var combinedSignals = new List<SystemSignal>();

        foreach (var system in selectedSystems)
        {
            combinedSignals.AddRange(system.Signals);
            systemsList.Remove(system);
        }

        var signals = combinedSignals.Select(x => x.Signal).ToArray();
        var originalSignalInformation = selectedSystems.SelectMany(x => x.Signals).ToArray();
        // New SystemSignals start from each signal's own nominal, so the loop below copies the
        // edited values across; Single requires each signal to appear only once in the selection.
        var system1 = NewContained(new AnalogOutputSystem(false, signals));

        systemsList.Insert(0, system1);

        foreach (var newSystemSignal in system1.Signals)
        {
            var originalSystemSignal = originalSignalInformation.Single(x => x.Signal == newSystemSignal.Signal);
            newSystemSignal.NominalSetting.Primary.Value = originalSystemSignal.NominalSetting.Primary.Value;
            newSystemSignal.NominalSetting.Secondary.Value = originalSystemSignal.NominalSetting.Secondary.Value;
        }
    }

    /// <summary>
    /// An empty selection cannot be split; otherwise every selected system must hold more than one
    /// signal.
    /// </summary>
    public static bool CanSplit(IReadOnlyList<AnalogOutputSystem> selectedSystems)
    {
        bool canSplit = false;
        if (selectedSystems.Any())
        {
            canSplit = selectedSystems.All(x => x.Signals.Count > 1);
        }
        return canSplit;
    }

    public void Split(IReadOnlyList<AnalogOutputSystem> selectedSystems)
    {
        Splitting?.Invoke(this, new(selectedSystems));

        // Taken before any removal, so each new single-signal system can copy the nominal values
        // its signal had.
        var originalSignalInformation = selectedSystems.SelectMany(x => x.Signals).ToArray();
        foreach (var system in selectedSystems)
        {
            systems.Remove(system);

            foreach (var singleSignal in system.Signals)
            {
                var newSystem = NewContained(new AnalogOutputSystem(false, [singleSignal.Signal]));
                var originalSystemSignal = originalSignalInformation.Single(x => x.Signal == singleSignal.Signal);
                newSystem.Signals[0].NominalSetting.Primary.Value = originalSystemSignal.NominalSetting.Primary.Value;
                newSystem.Signals[0].NominalSetting.Secondary.Value = originalSystemSignal.NominalSetting.Secondary.Value;

                var group = GetGroupName(singleSignal.Signal);
                int index = systems.Count(x => x.Signals.Count > 1);

                if (singleSignal.Signal.SignalType == SignalType.I)
                {
                    index += systems.Count(x => x.Signals.Count == 1 && x.Signals[0].Signal.SignalType == SignalType.V);
                }

                var allGroups = systems
                    .Where(x => x.Signals.Count == 1 && x.Signals[0].Signal.SignalType == singleSignal.Signal.SignalType)
                    .Select(x => GetGroupName(x.Signals[0].Signal))
                    .ToList();
                allGroups.Add(group);
                int subIndex = allGroups.OrderBy(x => x).IndexOf(group);

                systems.Insert(index + subIndex, newSystem);
            }
        }

        Splitted?.Invoke(this, new(selectedSystems));
    }

    /// <summary>
    /// Does nothing while the signal pool reports itself inconsistent; otherwise merges the default
    /// layout into the stored list, holding back change notifications until the merge ends.
    /// </summary>
    internal void UpdateSystems()
    {
        if (!SignalPool.VerifyConsistency())
        {
            return;
        }

        using (systems.DeferCollectionChangedNotifications())
        {
            // AnalogOutputSystemComparer treats systems as the same when they hold the same
            // signals in the same order.
            systems.Merge(CreateSystemList(SignalPool), AnalogOutputSystemComparer.Instance);
        }

        IReadOnlyList<AnalogOutputSystem> CreateSystemList(SignalPool signalPool)
        {
            var list = signalPool.VOutputSignals.Concat<IAnalogOutputSignal>(signalPool.IOutputSignals)
                .Select(x => NewContained(new AnalogOutputSystem(false, [x])))
                .ToList();

            if (!list.Any(x => x.Signals.Count >= 2))
            {
                var systemV = list.FirstOrDefault(x =>
                    x.Signals[0].Signal.SignalType == SignalType.V && x.Signals[0].Signal.ChannelsCount == 3);
                var systemI = list.FirstOrDefault(x =>
                    x.Signals[0].Signal.SignalType == SignalType.I && x.Signals[0].Signal.ChannelsCount == 3);

                // V's signals come first in the combined system, since it is passed first.
                if (systemV != null && systemI != null && CanCombine([systemV, systemI]))
                {
                    CombineCore(list, [systemV, systemI]);
                }
            }
            
            return list;
        }
    }

    protected override void OnInitialize()
    {
        base.OnInitialize();
        
        // Only update the systems if we are not in deserialization mode.
        if (!IsDeserialized)
        {
            UpdateSystems();
        }
    }

    /// <summary>
    /// Split sorts single systems by this name, which the capability provider for the signal's
    /// configuration gives for its signal type, wiring image and channel.
    /// </summary>
    private static string GetGroupName(IAnalogOutputSignal signal)
    {
        var capability = ServiceLocator.Get<ITestSetCapabilityProvider>(signal.Config);
        return capability.Capability.GetGroupsName(signal.SignalType, signal.Config.WiringImageIndex, signal.ConfigChannelIndex);
    }
}
